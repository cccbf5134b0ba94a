namespace Product.B2B.CyraRio
{
    /// <summary>
    /// The CyraRio edition's announcement manager, which its main widget installs: the
    /// shared manager (the edition's own type, as its other specials are), with its rules unchanged.
    /// </summary>
    class AnnouncementManagerSpecial : AnnouncementManager
    {
    }
}
