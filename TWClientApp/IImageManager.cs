using System.Threading.Tasks;

namespace TWClientApp
{
    /// <summary>
    /// Saves a picture into the phone's gallery; the platform provides it through DependencyService.
    /// </summary>
    public interface IImageManager
    {
        Task SaveImage(string name, byte[] data);
    }
}
