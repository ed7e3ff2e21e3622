/*
 * Four sensitivity levels, numbered 0 to 3 in declaration order.
 */
namespace FastFotoCore {
    public enum ScanSensitivity {
        Low,
        Medium,
        High,
        All
    }
}
