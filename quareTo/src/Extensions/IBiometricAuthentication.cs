/*
 * Declares biometric login and setup as tasks that report through success and error callbacks,
 * plus a flag that is set without a username but read per username, and two availability queries.
 */
namespace quareTo.Extensions
{
    using System.Threading.Tasks;

    public interface IBiometricAuthentication
    {
        Task BiometricLogin(System.Action<string, string> onSuccess, System.Action<string> onError);

        Task SetUpBiometricAuthentication(System.Action onSuccess, System.Action<string> onError);

        void SetBiometricLoginValue(bool value);

        bool GetBiometricLoginValue(string forUsername);

        string GetBiometricType();

        bool IsBiometricAuthenticationAvailable();
    }
}
