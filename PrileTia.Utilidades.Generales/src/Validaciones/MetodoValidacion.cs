/*
 * Marks a method as a validation rule. The priority sets its run order in MotorValidacionBase and
 * must be unique within a class.
 */
using System;

namespace PrileTia.Utilidades.Generales.Validaciones
{
    public class MetodoValidacion : System.Attribute
    {
        public int? prioridad { get; set; }

        public MetodoValidacion(int _prioridad)
        {
            this.prioridad = _prioridad;
        }
    }
}
