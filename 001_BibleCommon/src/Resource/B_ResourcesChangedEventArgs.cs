/*
 * Describes a change to the set of available study resources: the kind of change and, where a
 * single resource is concerned, which one.
 */
using System;

namespace Bible.Common.Resource
{
    // Define the Handler delegate
    public delegate void AvailableResourcesChangedEventHandler(ResourcesChangedEventArgs eventArgs);


    public enum ResourceChangeType
    {
        ResourceAdded = 1,
        ResourceRemoved = 2,
        ResourceNumberChanged = 3,
        ResourceChanged = 4,
    }


    public class ResourcesChangedEventArgs : EventArgs
    {
        public ResourceChangeType ChangeType { get; private set; }

        public IStudyResource Resource { get; private set; }


        public ResourcesChangedEventArgs(ResourceChangeType changeType, IStudyResource resource)
        {
            ChangeType = changeType;
            Resource = resource;
        }


        /// <summary>
        /// Reports only that the number of resources changed, with no specific resource.
        /// </summary>
        public ResourcesChangedEventArgs()
        {
            ChangeType = ResourceChangeType.ResourceNumberChanged;
            Resource = null;
        }
    }
}
