/*
 * Severity levels from INFO (0) to BLOCKER (4); higher numbers mean more severe.
 */
namespace ELTEFEN.Shared;



public enum Severity {

    INFO = 0,

    LOW = 1,

    MEDIUM = 2,

    HIGH = 3,

    BLOCKER = 4

}
