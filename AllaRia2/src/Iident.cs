namespace AllaRia2
{
    /// <summary>
    /// Идентификация терминала в запросах к службе.
    /// </summary>
    public interface Iident
    {
        string Encode();
    }
}
