namespace DogManager
{
    /// <summary>
    /// One entry of a cloud folder listing.
    /// </summary>
    public class SkyDriveContent
    {
        public string Name { get; set; }
    }
}
