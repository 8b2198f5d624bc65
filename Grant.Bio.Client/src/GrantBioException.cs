/*
 * Turns a Grant Bio API error model into an exception, keeping its code, code string and message
 * as properties and building the base exception message from them.
 */
using System;
using System.Net.Http;
using Grant.Bio.Api;
using Lacuna.RestClient;

namespace Grant.Bio.Client
{
    public class GrantBioException : RestException
    {
        public string CodeStr { get; private set; }
        public ErrorCodes Code { get; private set; }
        public string ErrorMessage { get; private set; }

        public GrantBioException(HttpMethod verb, Uri uri, ErrorModel errorModel)
            : base(formatMessage(errorModel), verb, uri)
        {
            CodeStr = errorModel.CodeStr;
            Code = errorModel.Code;
            ErrorMessage = errorModel.Message;
        }

        private static string formatMessage(ErrorModel errorModel)
        {
            // Example: CodeStr "X" and Message "m" give "Grant Bio API error X: m".
            return "Grant Bio API error " + errorModel.CodeStr + ": " + errorModel.Message;
        }
    }
}
