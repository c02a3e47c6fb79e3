namespace FireFormInterfaces.Forms2023
{
    /// <summary>
    /// A 2023 Form W-2 record.
    /// </summary>
    public interface IW_2
    {
    }
}
