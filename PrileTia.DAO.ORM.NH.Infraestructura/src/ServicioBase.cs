/*
 * Base service that fills its repository fields by reflection when constructed and disposes them
 * with the service. In the constructor, PrepararReps finds the fields whose type derives from
 * Repositorio. BindingRepositorios then creates each repository, loads it and stores it in its
 * field. Dispose walks the same field list.
 */
using PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base;
using PrileTia.Utilidades.Generales.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using static PrileTia.DAO.ORM.NH.Infraestructura.Repositorios.Base.RepositoriosExtencion;

namespace PrileTia.DAO.ORM.NH.Infraestructura.Servicios
{
    public class ServicioBase : ServicioAbstract
    {
        private readonly List<MemberInfo> _reps;

        protected ServicioBase() : base()
        {
            _reps = new List<MemberInfo>();
            // The scan runs inside the base constructor but uses GetType(), so it finds the fields
            // of the derived service, and they are filled before the derived constructor's body
            // runs.
            PrepararReps();
            BindingRepositorios();
        }

        private void PrepararReps()
        {
            // IsSubclassOf is strict, so a field declared exactly as Repositorio is not included.
            _reps.AddRange(GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                        .Where(c => c.FieldType.IsSubclassOf(typeof(Repositorio)))
                        .ToList());
        }

        protected void BindingRepositorios()
        {
            _reps.ForEach(field =>
            {
                FieldInfo a = (FieldInfo)field;
                // Each repository type needs a parameterless constructor. It is loaded with
                // CargarRepositorio before being assigned, and any value the field already held is
                // replaced.
                IRepositorio? rep = Activator.CreateInstance(a.FieldType) as IRepositorio;
                rep.CargarRepositorio();
                a.SetValue(this, rep);
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Reads each field's current value, so a repository assigned later by the
                    // derived class is the one disposed.
                    _reps.ForEach(field =>
                    {
                        FieldInfo a = (FieldInfo)field;
                        Repositorio rep = a.GetValue(this) as Repositorio;
                        rep.Dispose();
                    });
                }
                disposed = true;
            }
        }

    }
}
