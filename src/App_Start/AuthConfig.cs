/*
 * Offers an authentication setup hook whose body does nothing when called.
 */
namespace SelviLix
{
    public static class AuthConfig
    {
        public static void RegisterAuth()
        {

        }
    }
}
