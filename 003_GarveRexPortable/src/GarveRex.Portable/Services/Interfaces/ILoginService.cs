/*
 * Combines Facebook and Azure sign-in: login with an optional access token, logout, and read-only
 * token, login states and first name.
 */
using System.Threading.Tasks;

namespace GarveRex.Portable.Services.Interfaces
{
    public interface ILoginService
    {
        void ShowFacebookLogin();

        Task<bool> Login(string accessToken = null);

        Task Logout();

        string Token { get; }

        bool IsFbLoggedIn { get; }

        bool IsAzureLoggedIn { get;  }

        string FirstName { get; }
    }
}
