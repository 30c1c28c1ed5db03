namespace EVTALOR.CalteLin.Core;

using System.Threading.Tasks;

/// <summary>
/// Serviço de autenticação usado pelo painel.
/// </summary>
public interface ILoginService
{
    Task<bool> TryAutoLoginAsync();
    Task<bool> LoginAsync(string email, string password);
    void Logout();
    bool CheckAccess();
}
