/*
 * Copies the identity fields of an existing study resource into a settable IStudyResource and
 * derives a display TypeName from its Type string.
 */
using Bible.Common.Resource;
using System;
using System.Collections.Generic;
using Component.ResourceUpdates.Properties;

namespace Component.ResourceUpdates.Data
{
    internal class ResourceDescriptor : IStudyResource
    {
        public string Title { get; set; }

        public string SourcePath { get; set; }

        public string Language { get; set; }

        public Version Version { get; set; }

        public string Type { get; set; }

        public string TypeName { get; set; }

        public string LanguageName { get; set; }

        public IResourceHandler ResourceHandler { get; set; }

        /// <summary>
        /// Copies five fields from currentResource and leaves LanguageName and ResourceHandler
        /// unset; TypeName is filled last because it is derived from Type.
        /// </summary>
        public ResourceDescriptor(IStudyResource currentResource)
        {
            Title = currentResource.Title;
            SourcePath = currentResource.SourcePath;
            Language = currentResource.Language;
            Version = currentResource.Version;
            Type = currentResource.Type;
            SetLanguageTypeName(this.Type);

        }

        /// <summary>
        /// Maps the four known type strings to localized labels; any other value, such as "Map",
        /// becomes its own TypeName unchanged, and a null Type yields a null TypeName.
        /// </summary>
        private void SetLanguageTypeName(string type)
        {
            switch (type)
            {
                case "Bible":
                    this.TypeName = Resources.TextBibles;
                    break;
                case "Book":
                    this.TypeName = Resources.TextBooks;
                    break;
                case "Dictionary":
                    this.TypeName = Resources.TextDictionaries;
                    break;
                case "Commentary":
                    this.TypeName = Resources.TextCommentaries;
                    break;
                default:
                    this.TypeName = this.Type;
                    break;
            }
        }

    }
}
