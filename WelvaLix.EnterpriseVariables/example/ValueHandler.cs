using System.Web;

namespace WelvaLix.EnterpriseVariables.Example
{
    /// <summary>
    /// Writes the evaluated value of the variable named by ?name=, read in this application's
    /// scope.
    /// </summary>
    public class ValueHandler : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Write(EVar.GetValue(context.Request.QueryString["name"]));
        }
    }
}
