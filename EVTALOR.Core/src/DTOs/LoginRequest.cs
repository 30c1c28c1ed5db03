/*
 * Lists the login body's fields. LoginAsync sends an anonymous object with the same names rather
 * than this class.
 */
namespace EVTALOR.Core.DTOs
{
    public class LoginRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string HardwareId { get; set; }
        public string MachineName { get; set; }
    }
}
