/*
 * Screens text through the Sdk content-security service. An app-level SecurityAppId and the text
 * go in, and the Sdk result comes back translated into the app's SecurityCheckResult. Both enum
 * translations are kept in private switch methods, and the class is shared through Util.Singleton.
 */
using System;

namespace Weldalio.Context
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class ContentSecurityChecker : Util.Singleton<ContentSecurityChecker>, IContentSecurityChecker
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        /// <summary>
        /// Translates the scene id, awaits the Sdk validation and then maps its outcome, so callers
        /// see only app-level enum values.
        /// </summary>
        public async System.Threading.Tasks.Task<SecurityCheckResult> CheckTextAsync(SecurityAppId appID, string content)
        {
            Sdk.ContentSecurity.ContentSecurityResult result = await Sdk.ContentSecurity.ContentSecurityValidate.ValidateContentAsync(TranslateAppId(appID), content);
            return TranslateResult(result);
        }
        public System.Threading.Tasks.Task<SecurityCheckResult> CheckImageAsync(string content)
        {
            return System.Threading.Tasks.Task.FromResult(SecurityCheckResult.Error);
        }

        private SecurityCheckResult TranslateResult(Sdk.ContentSecurity.ContentSecurityResult result)
        {
            // Fail becomes FailWithDefualtKey and Error stays Error; every other Sdk value,
            // Success included, lands on Success.
            return result switch
            {
                Sdk.ContentSecurity.ContentSecurityResult.Success => SecurityCheckResult.Success,
                Sdk.ContentSecurity.ContentSecurityResult.Fail => SecurityCheckResult.FailWithDefualtKey,
                Sdk.ContentSecurity.ContentSecurityResult.Error => SecurityCheckResult.Error,
                _ => SecurityCheckResult.Success,
            };
        }
        private Sdk.ContentSecurity.SecurityAppId TranslateAppId(SecurityAppId appId)
        {
            // Most ids map to the Sdk member of the same name. TextCellLineDraw becomes
            // TextBasedLineDraw, SearchAds becomes SearchBox, and any id not listed falls back to
            // TextBasedLineDraw.
            return appId switch
            {
                SecurityAppId.TextCellLineDraw => Sdk.ContentSecurity.SecurityAppId.TextBasedLineDraw,
                SecurityAppId.SelfBlockRename => Sdk.ContentSecurity.SecurityAppId.SelfBlockRename,
                SecurityAppId.StrategyNameEdit => Sdk.ContentSecurity.SecurityAppId.StrategyNameEdit,
                SecurityAppId.StrategySearch => Sdk.ContentSecurity.SecurityAppId.StrategySearch,
                SecurityAppId.StickyNoteTextMarker => Sdk.ContentSecurity.SecurityAppId.StickyNoteTextMarker,
                SecurityAppId.CustomTabName => Sdk.ContentSecurity.SecurityAppId.CustomTabName,
                SecurityAppId.IndicatorEditName => Sdk.ContentSecurity.SecurityAppId.IndicatorEditName,
                SecurityAppId.DiscoverApplicationName => Sdk.ContentSecurity.SecurityAppId.DiscoverApplicationName,
                SecurityAppId.SearchAds => Sdk.ContentSecurity.SecurityAppId.SearchBox,
                _ => Sdk.ContentSecurity.SecurityAppId.TextBasedLineDraw,
            };
        }
    }
}
