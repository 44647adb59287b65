/*
 * Enumerates token kinds with explicit byte values that do not depend on member order.
 */
namespace quareTo.Authentication
{
    public enum TokenType : byte
    {
        WebAuthJwtAccessToken = 10,
        RestAuthJwtAccessToken = 20,
        RestAuthJwtActAsToken = 21,
        RestAuthSamlToken = 30,
    }
}
