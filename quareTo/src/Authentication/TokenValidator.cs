/*
 * Checks a Token's JWT against the signing certificate from GGCertificate.LiveAsync and the issuer
 * and audience from AuthenticationService, then exposes the outcome through read-only properties.
 * ValidateAsync resets all results first, builds validation parameters for the token's type and
 * hands them to ValidateJwtToken, which fills Claims, ValidTo and Expires. The results mean
 * something only after ValidateAsync has been awaited.
 */
using Microsoft.IdentityModel.Logging;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace quareTo.Authentication
{
    public class TokenValidator
    {
        public Token Token { get; private set; }
        public bool IsValid { get; private set; }
        public DateTime? ValidTo { get; private set; }
        public int? Expires { get; private set; }

        public Dictionary<string, string> Claims { get; private set; }

        public TokenValidator(Token token)
        {
            Token = token ?? throw new ArgumentNullException(nameof(token));
        }

        public async Task ValidateAsync()
        {
            // The reset means that a repeated call, a token type matching neither case, or an
            // exception from ValidateToken leaves IsValid false and Claims empty.
            IsValid = false;
            ValidTo = null;
            Expires = null;
            Claims = new Dictionary<string, string>();

            // The flag is static, so it changes IdentityModel logging for the whole process, not
            // just for this validator.
            IdentityModelEventSource.ShowPII = true;

            switch (Token.Type)
            {
                case TokenType.WebAuthJwtAccessToken:
                    // Each call downloads the certificate again. The custom audience check passes
                    // when any audience equals AudienceUri exactly.
                    var webtokenValidationParameters = new TokenValidationParameters()
                    {
                        ValidateLifetime = true,
                        ValidateAudience = true,
                        ValidateIssuer = true,
                        ValidateIssuerSigningKey = true,
                        ValidIssuer = AuthenticationService.Issuer,
                        IssuerSigningKey = new X509SecurityKey(await GGCertificate.LiveAsync()),
                        AudienceValidator = (audiences, securityToken, validationParameters) =>
                        {
                            return audiences.Contains(AuthenticationService.AudienceUri);
                        },
                        ClockSkew = TimeSpan.FromMinutes(5)
                    };
                    ValidateJwtToken(Token, webtokenValidationParameters);
                    break;
                case TokenType.RestAuthJwtAccessToken:
                    var resttokenValidationParameters = new TokenValidationParameters()
                    {
                        ValidateLifetime = true,
                        ValidateAudience = true,
                        ValidateIssuer = true,
                        ValidateIssuerSigningKey = true,
                        ValidIssuer = AuthenticationService.Issuer,
                        IssuerSigningKey = new X509SecurityKey(await GGCertificate.LiveAsync()),
                        AudienceValidator = (audiences, securityToken, validationParameters) =>
                        {
                            return audiences.Contains(AuthenticationService.AudienceUri);
                        },
                        ClockSkew = TimeSpan.FromMinutes(5)
                    };
                    ValidateJwtToken(Token, resttokenValidationParameters);
                    break;
            }
        }

        private void ValidateJwtToken(Token token, TokenValidationParameters tokenValidationParameters)
        {
            var tokenHandler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            // ValidateToken throws when the signature, issuer, audience or lifetime check fails,
            // so on failure control leaves here and the code below never runs.
            ClaimsPrincipal cp = tokenHandler.ValidateToken(token.Value, tokenValidationParameters, out SecurityToken validatedToken);
            if (validatedToken != null)
            {
                foreach (Claim claim in cp.Claims)
                {
                    // When a claim type occurs more than once, only its first value is kept.
                    if (!Claims.Keys.Contains(claim.Type))
                    {
                        Claims.Add(claim.Type, claim.Value);
                    }
                }
                var expiration = validatedToken.ValidTo;
                // This gives the seconds left, rounded to an integer. ClockSkew lets a token up to
                // five minutes past expiry through ValidateToken, so one that expired two minutes
                // ago gets expires = -120 and IsValid false.
                var expires = Convert.ToInt32(expiration.Subtract(DateTime.UtcNow).TotalSeconds);
                IsValid = expires > 0;
                ValidTo = expiration;
                Expires = expires;
            }
            
        }
    }
}
