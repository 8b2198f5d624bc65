using System;
using RestSharp;

namespace Neurotec.Accelerator.Admin.Rest.Client
{
    /// <summary>
    /// A delegate method to deserialize a Response message.
    /// </summary>
    /// <param name="methodName">Method name</param>
    /// <param name="response">Reponse message</param>
    /// <returns>Exception</returns>
    public delegate Exception ExceptionFactory(String methodName, IRestResponse response);
}
