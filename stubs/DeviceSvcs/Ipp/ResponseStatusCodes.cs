// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): the status of an IPP operation: the
// IPP status codes (RFC 8011), and after them the states the program gives a job it follows.
namespace IXVEVO.Jarvis.DeviceSvcs.Ipp
{
    public enum ResponseStatusCodes
    {
        successful = 0x0000,
        successful_ignored_or_substituted_attributes = 0x0001,
        successful_conflicting_attributes = 0x0002,
        client_bad_request = 0x0400,
        client_forbidden = 0x0401,
        client_not_authenticated = 0x0402,
        client_not_authorized = 0x0403,
        client_not_possible = 0x0404,
        client_timeout = 0x0405,
        client_not_found = 0x0406,
        client_gone = 0x0407,
        client_request_entity_too_large = 0x0408,
        client_request_value_too_long = 0x0409,
        client_document_format_not_supported = 0x040A,
        client_attributes_or_values_not_supported = 0x040B,
        client_uri_scheme_not_supported = 0x040C,
        client_charset_not_supported = 0x040D,
        client_conflicting_attributes = 0x040E,
        client_compression_not_supported = 0x040F,
        client_compression_error = 0x0410,
        client_document_format_error = 0x0411,
        client_document_access_error = 0x0412,
        server_internal_error = 0x0500,
        server_operation_not_supported = 0x0501,
        server_service_unavailable = 0x0502,
        server_version_not_supported = 0x0503,
        server_device_error = 0x0504,
        server_temporary_error = 0x0505,
        server_not_accepting_jobs = 0x0506,
        server_busy = 0x0507,
        server_job_canceled = 0x0508,
        server_multiple_document_jobs_not_supported = 0x0509,
        pending = 0x1000,
        Processing,
        PrintJobCompleted,
        PrintJobFailed,
        PrintJobCanceled,
        Timeout
    }
}
