/*
 * Runs a license activation and turns its outcome into an ActivationResult code. Activate first
 * checks the inputs locally, then calls DoActivation, and repeats that call once if the first
 * attempt reports a communication problem. DoActivation activates a blank License, checks the
 * returned product name, maximum version and trial expiry, and sends refused activations to
 * ParseActivationResult. ParseActivationResult maps the service's message text to result codes.
 */
using System;
using RenbeRix.HelperClasses.Security;
using EvbeDex;
using EvbeDex.Common.Utilities;
using ZallaLio.Config;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Web;
using EvbeDex.LicensingEx;
using EvbeDex.LicensingEx.Storage.ActivationDetails;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Represents the result of an activation attempt
    /// </summary>
    public class ActivationResult
    {
        /// <summary>
        /// Result codes for an activation
        /// </summary>
        public enum ResultCodes
        {
            OK = 0,
            NoLicenseKey = 1,
            LicenseKeyInvalid = 2,
            EmailAddressInvalid = 3,
            PasswordInvalid = 4,
            NoMoreActivations = 5,
            LicenseKeyDisabled = 6,
            LicenseKeyExpired = 7,
            LicenseKeyWrongVersion = 8,
            CommunicationProblem = 9,
            OverServerLimit = 10, 
            OverSiteLimit = 11, 
            OverUserLimit = 12,
            WrongVersion = 13,
            WrongProduct = 14,
            Other = 15,
            CannotAutomaticallyRefresh = 16,
        }

        public ResultCodes ResultCode = ResultCodes.NoLicenseKey;
        /// <summary>
        /// Empty unless the two-argument constructor was used. Within this file that happens for
        /// Other, which carries the service message, and for CommunicationProblem, which carries
        /// the exception message.
        /// </summary>
        public string ResultMessage = "";
        /// <summary>
        /// Set only on the OK result built in DoActivation. Every failure result leaves it null.
        /// </summary>
        public License LicenseData;

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="code">ResultCode</param>
        public ActivationResult(ResultCodes code)
        {
            ResultCode = code;
        }

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="code">ResultCode</param>
        /// <param name="message">ResultMessage</param>
        public ActivationResult(ResultCodes code, string message)
        {
            ResultCode = code;
            ResultMessage = message;
        }
    }

    /// <summary>
    /// Handles everything licensing with the system.
    /// Activations
    /// License Keys
    /// Etc
    /// </summary>
    public class LicensingManager
    {
        /// <summary>
        /// Performs a license activation based on the inputs given, and returns the result code.
        /// </summary>
        /// <param name="inputs">Activation inputs to use</param>
        /// <returns>Result code of the activation</returns>
        public ActivationResult Activate(ActivationInputs inputs)
        {
            // Local checks run before any network call. An AuthToken replaces both the email and
            // the password: with a token, both can be empty and still pass.
            if (inputs.LicenseKey.IsNullOrEmpty())
                return new ActivationResult(ActivationResult.ResultCodes.NoLicenseKey);

            if (!License.VerifyLicenseKey(inputs.LicenseKey))
                return new ActivationResult(ActivationResult.ResultCodes.LicenseKeyInvalid);

            if (inputs.AuthEmail.IsNullOrEmpty() && inputs.AuthToken.IsNullOrEmpty())
                return new ActivationResult(ActivationResult.ResultCodes.EmailAddressInvalid);

            if (inputs.AuthPassword.IsNullOrEmpty() && inputs.AuthToken.IsNullOrEmpty())
                return new ActivationResult(ActivationResult.ResultCodes.PasswordInvalid);

            var result = DoActivation(inputs);

            // One retry at most. The second result is returned whatever it is, so the service is
            // called no more than twice.
            if (result.ResultCode == ActivationResult.ResultCodes.CommunicationProblem)
                result = DoActivation(inputs);

            return result;
        }

        private ActivationResult DoActivation(ActivationInputs ai)
        {
            try
            {
                ActivationResult response = new ActivationResult(ActivationResult.ResultCodes.OK);
                // A blank License that lic.Activate fills in. The Details read below depend on
                // that call having succeeded.
                License lic = new License("", null, "", null);
                response.LicenseData = lic;
                EvbeDex.LicensingEx.ActivationResult raws = lic.Activate(ai);
                // A null response counts as CommunicationProblem, which makes Activate retry once.
                if (raws == null)
                    return new ActivationResult(ActivationResult.ResultCodes.CommunicationProblem);

                if (!raws.Result)
                    return ParseActivationResult(raws);

                // Even a successful activation is rejected if the product name differs, ignoring
                // case, or the version is too new. Example: ProductVersion 6.0 against MaxVersion
                // 5.9 gives WrongVersion.
                if (!ai.MasterProductName.EqualsInvariant(lic.Details.Product.MasterProductName))
                    return new ActivationResult(ActivationResult.ResultCodes.WrongProduct);
                if (ai.ProductVersion > lic.Details.Product.MaxVersion)
                    return new ActivationResult(ActivationResult.ResultCodes.WrongVersion);

                if (lic.IsTrialLicense && lic.IsExpired)
                    return new ActivationResult(ActivationResult.ResultCodes.LicenseKeyExpired);

                return response;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown while reading lic.Details, becomes
                // CommunicationProblem with the exception text and so also gets the one retry.
                return new ActivationResult(ActivationResult.ResultCodes.CommunicationProblem, ex.Message);
            }
        }

        private static ActivationResult ParseActivationResult(EvbeDex.LicensingEx.ActivationResult result)
        {
            // The message is lowercased so that differences in case still match. Unknown messages
            // become Other and keep the service's original text in ResultMessage.
            switch (result.Message.ToLowerInvariant())
            {
                case "wrong version":
                    return new ActivationResult(ActivationResult.ResultCodes.WrongVersion);
                case "wrong product":
                    return new ActivationResult(ActivationResult.ResultCodes.WrongProduct);
                case "email not sent":
                case "customer not found":
                    return new ActivationResult(ActivationResult.ResultCodes.EmailAddressInvalid);
                case "bad boy":
                    return new ActivationResult(ActivationResult.ResultCodes.PasswordInvalid);
                case "no key matches":
                    return new ActivationResult(ActivationResult.ResultCodes.LicenseKeyInvalid);
                case "no key":
                    return new ActivationResult(ActivationResult.ResultCodes.NoLicenseKey);
                case "no activations remaining":
                    return new ActivationResult(ActivationResult.ResultCodes.NoMoreActivations);
                case "key disabled":
                    return new ActivationResult(ActivationResult.ResultCodes.LicenseKeyDisabled);
                case "trial expired":
                    return new ActivationResult(ActivationResult.ResultCodes.LicenseKeyExpired);
                default:
                    return new ActivationResult(ActivationResult.ResultCodes.Other, result.Message);
            }
        }
    }
}
