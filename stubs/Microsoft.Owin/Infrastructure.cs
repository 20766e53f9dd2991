// Stand-in for Microsoft.Owin.Security.Infrastructure (Katana is not served here): token
// providers and the contexts in which they create and receive tokens.
using System.Threading.Tasks;

namespace Microsoft.Owin.Security.Infrastructure
{
    public class AuthenticationTokenCreateContext
    {
        private readonly TicketDataFormat _formato;

        public AuthenticationTokenCreateContext(IOwinContext context, TicketDataFormat secureDataFormat, AuthenticationTicket ticket)
        {
            OwinContext = context;
            _formato = secureDataFormat;
            Ticket = ticket;
        }

        public IOwinContext OwinContext { get; private set; }

        public AuthenticationTicket Ticket { get; private set; }

        public string Token { get; private set; }

        public string SerializeTicket()
        {
            return _formato.Protect(Ticket);
        }

        public void SetToken(string tokenValue)
        {
            Token = tokenValue;
        }
    }

    public class AuthenticationTokenReceiveContext
    {
        private readonly TicketDataFormat _formato;

        public AuthenticationTokenReceiveContext(IOwinContext context, TicketDataFormat secureDataFormat, string token)
        {
            OwinContext = context;
            _formato = secureDataFormat;
            Token = token;
        }

        public IOwinContext OwinContext { get; private set; }

        public string Token { get; private set; }

        public AuthenticationTicket Ticket { get; private set; }

        public void DeserializeTicket(string protectedData)
        {
            Ticket = _formato.Unprotect(protectedData);
        }

        public void SetTicket(AuthenticationTicket ticket)
        {
            Ticket = ticket;
        }
    }

    public class AuthenticationTokenProvider
    {
        /// <summary>
        /// Create and Receive do nothing in this stub, which has no OnCreate or OnReceive
        /// delegates; Katana's provider runs those delegates when they are set.
        /// </summary>
        public virtual void Create(AuthenticationTokenCreateContext context)
        {
        }

        public virtual Task CreateAsync(AuthenticationTokenCreateContext context)
        {
            Create(context);
            return Task.FromResult(0);
        }

        public virtual void Receive(AuthenticationTokenReceiveContext context)
        {
        }

        public virtual Task ReceiveAsync(AuthenticationTokenReceiveContext context)
        {
            Receive(context);
            return Task.FromResult(0);
        }
    }
}
