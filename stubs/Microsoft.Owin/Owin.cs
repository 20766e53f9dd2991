// Stand-in for OWIN's IAppBuilder and Katana's pipeline (not served here): middleware are
// functions of the request context and the next step, run in the order they were added.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        /// <summary>Adds a middleware: a Func&lt;IOwinContext, Func&lt;Task&gt;, Task&gt;.</summary>
        IAppBuilder Use(object middleware, params object[] args);
    }

    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<IOwinContext, Func<Task>, Task>> _middleware = new List<Func<IOwinContext, Func<Task>, Task>>();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public IAppBuilder Use(object middleware, params object[] args)
        {
            _middleware.Add((Func<IOwinContext, Func<Task>, Task>)middleware);
            return this;
        }

        /// <summary>The pipeline; a request that no middleware ends reaches <paramref name="siguiente"/>.</summary>
        public Func<IOwinContext, Task> Build(Func<IOwinContext, Task> siguiente = null)
        {
            Func<IOwinContext, Task> app = siguiente ?? (c => Task.FromResult(0));
            for (int i = _middleware.Count - 1; i >= 0; i--)
            {
                var actual = _middleware[i];
                var resto = app;
                app = c => actual(c, () => resto(c));
            }
            return app;
        }
    }
}
