namespace PrileTia.Utilidades.AdminLog
{
    /// <summary>
    /// Logger category for error entries: used as typeof(ERROR).
    /// </summary>
    public class ERROR
    {
    }
}
