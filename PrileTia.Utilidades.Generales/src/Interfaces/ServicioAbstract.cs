/*
 * Base for disposable services: Dispose() calls the subclass's Dispose(true), then
 * GC.SuppressFinalize, leaving disposed for subclasses to track.
 */
using System;

namespace PrileTia.Utilidades.Generales.Interfaces
{
    public abstract class ServicioAbstract : IDisposable
    {
        protected bool disposed;

        protected abstract void Dispose(bool disposing);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
