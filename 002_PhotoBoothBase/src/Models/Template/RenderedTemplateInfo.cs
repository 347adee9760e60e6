/*
 * Pairs one rendering with the template it came from. Photo.UpdateVersions sets only one of
 * V1Template or V2Template, and Template returns the V2 one when present, otherwise the V1 one.
 */
using Newtonsoft.Json;
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace PhotoBooth.Base.Models.Template
{
    public class RenderedTemplateInfo
    {
        public Guid GUID { get; set; } = Guid.NewGuid(); // only used for versioning

        public PhotoTemplate V1Template { get; set; }
        public V2.FileTemplate V2Template { get; set; }

        public object Template { get { return (object)V2Template ?? V1Template; } }

        public RenderedTemplate Rendering { get; set; }
    }
}
