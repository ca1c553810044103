/*
 * Holds error code constants whose string values equal their own field names.
 */
namespace IxnoNia {
    public static class ErrorCode {
        public static readonly string NO_INTERNET_CONNECTION = "NO_INTERNET_CONNECTION";
        public static readonly string SERVER_RETURNED_NULL   = "SERVER_RETURNED_NULL";
    }
}
