/*
 * Wraps an image as a byte array.
 */
namespace PrileTia.Utilidades.Generales.Entidades
{
    public class ImagenByte
    {
        public byte[] imagen { get; set; }
    }
}
