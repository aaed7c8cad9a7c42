using System.Collections.ObjectModel;

namespace Bible.Common.Resource
{
    /// <summary>
    /// Prototype to create a resources handler instance
    /// </summary>
    public interface IResourceHandler
    {
        /// <summary>
        /// Function to return a collection with Bibles
        /// </summary>
        /// <returns></returns>
        Collection<IStudyResource> FindAvailableResources();


        /// <summary>
        /// Removes a resource file by givven file path
        /// </summary>
        /// <param name="fileName"></param>
        void RemoveResource(string fileName);


        /// <summary>
        /// Applies a new resource
        /// </summary>
        /// <param name="fromPath"></param>
        void ApplyNewResource(string fromPath);
    }
}
