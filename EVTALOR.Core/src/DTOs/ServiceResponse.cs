/*
 * Uniform result wrapper, also used to parse the server's error bodies.
 */
namespace EVTALOR.Core.DTOs
{
    public class ServiceResponse<T>
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
    }
}
