namespace PelnoNor
{
    /// <summary>
    /// Marks whatever kills a character that touches it.
    /// </summary>
    public interface IDanger
    {
    }
}
