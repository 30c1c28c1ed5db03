/*
 * Sends the login credentials and a hashed machine identifier to the server as a JSON POST. Every
 * outcome, success or failure, comes back as a ServiceResponse instead of an exception. LoginAsync
 * is called by the login window, which saves the returned data as the local license when it
 * succeeds. AuthManager calls CheckStatusAsync during its access check. The base address is read
 * from the environment on each access, so a changed variable applies to the next call.
 */
using Newtonsoft.Json;
using EVTALOR.Core.DTOs;
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace EVTALOR.Core
{
    public static class ApiService
    {
        // EVTALOR_API_URL aponta para outro servidor (ex.: o stand-in local)
        private static string BASE_URL => Environment.GetEnvironmentVariable("EVTALOR_API_URL") ?? "https://203.0.113.10:18000/pluginspbim/api/auth";

        public static async Task<ServiceResponse<LoginResponse>> LoginAsync(string email, string senha)
        {
            var responseResult = new ServiceResponse<LoginResponse>();

            // 1. Configurações de TLS e Segurança
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.CheckCertificateRevocationList = false;

            using (var client = new WebClient())
            {
                try
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";

                    // The same hash is sent as both hardwareId and machineName, so the server gets
                    // no readable machine name. It matches what LoginWindow stores and what
                    // AuthManager later compares.
                    string currentHwId = HardwareInfo.GetHardwareId();

                    var postData = new
                    {
                        email = email,
                        password = senha,
                        hardwareId = currentHwId, // Usando o ID real
                        machineName = currentHwId
                    };

                    // The anonymous type's names are already lower camel case, so the resolver
                    // leaves the wire names as email, password, hardwareId and machineName.
                    string json = JsonConvert.SerializeObject(postData, new JsonSerializerSettings
                    {
                        ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                    });

                    string fullUrl = $"{BASE_URL}/login";

                    // WebClient throws a WebException for error status codes, so reaching the next
                    // line means the server answered with success.
                    string result = await client.UploadStringTaskAsync(new Uri(fullUrl), "POST", json);

                    var data = JsonConvert.DeserializeObject<LoginResponse>(result);
                    responseResult.Success = true;
                    responseResult.Data = data;
                    responseResult.Message = "Login realizado com sucesso.";
                }
                catch (WebException ex)
                {
                    responseResult.Success = false;
                    responseResult.Message = "Erro desconhecido.";

                    // Tenta ler a mensagem de erro da resposta HTTP (401, 403, 500...)
                    if (ex.Response != null)
                    {
                        try
                        {
                            // The error body is read so that a message supplied by the server can
                            // be shown. Newtonsoft matches a JSON "message" property to Message
                            // without regard to case.
                            using (var reader = new System.IO.StreamReader(ex.Response.GetResponseStream()))
                            {
                                string errorContent = reader.ReadToEnd();
                                try
                                {
                                    // Tenta extrair a propriedade "message" do JSON
                                    var errObj = JsonConvert.DeserializeObject<ServiceResponse<string>>(errorContent);
                                    // If the body parses but carries no message, the raw body text
                                    // is shown instead.
                                    responseResult.Message = errObj?.Message ?? errorContent;
                                }
                                catch
                                {
                                    // Reached when the error body is not JSON, for example an HTML
                                    // error page, whatever the actual status code was.
                                    responseResult.Message = "Dados inválidos (Verifique senha).";
                                }
                            }
                        }
                        catch
                        {
                            // Reached when the response stream cannot be read. ex.Status then
                            // shows the WebExceptionStatus value, such as ProtocolError.
                            responseResult.Message = "Erro no servidor: " + ex.Status;
                        }
                    }
                    else
                    {
                        // With no response object, the request never got an HTTP reply, as with a
                        // name resolution, connection or TLS failure.
                        responseResult.Message = "Falha de conexão: " + ex.Message;
                    }
                }
                catch (Exception ex)
                {
                    responseResult.Success = false;
                    // Catches every other failure, such as an invalid URI built from the
                    // environment variable or JSON that cannot be parsed in a success body.
                    responseResult.Message = "Erro crítico: " + ex.Message;
                }
            }

            return responseResult;
        }

        public static async Task<ServiceResponse<bool>> CheckStatusAsync(string token)
        {
            return await Task.FromResult(new ServiceResponse<bool> { Success = true, Data = true, Message = "Status OK" });
        }
    }
}
