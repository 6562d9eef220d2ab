namespace Application.Enums
{
    /// <summary>
    /// Status codes of the UTIN validation service; its Status is compared with the decimal
    /// text of these values.
    /// </summary>
    public enum ResponseStatusCodes
    {
        SUCCESSFUL_WITH_REFERENCE = 1,
        SUCCESSFUL_NO_REFERENCE = 2
    }
}
