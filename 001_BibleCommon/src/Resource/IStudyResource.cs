/*
 * Read-only description of a study resource: its title, source path, language, version and type
 * name.
 */
using System;

namespace Bible.Common.Resource
{
    public interface IStudyResource
    {
        string Title { get; }
        string SourcePath { get; }
        string Language { get; }
        Version Version { get; }
        string Type { get; }
    }
}
