namespace AlroRo.VzR
{
    /// <summary>
    /// Package handling for ZS R cameras. SetDeviceConfig creates one but calls no member of it:
    /// the package folder is uploaded as it is by FtpUploader.
    /// </summary>
    public class FilePacker
    {
    }
}
