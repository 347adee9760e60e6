/*
 * Contract for templates: read-only identity, owner IDs, name, type and version, plus Activate,
 * Deactivate and Save, each taking the acting user. LocationID may be null, but AccountID may not.
 */
using PhotoBooth.Base.Models.Base;
using PhotoBooth.Base.Models.Template;
using System;

namespace PhotoBooth.Base.Models.Interfaces
{
    public interface ITemplate
    {
        Guid GUID { get; }
        Guid? LocationID { get; }
        Guid AccountID { get; }
        string Name { get; }
        TemplateType TemplateType { get; }
        TemplateVersion Version { get; }


        void Activate(User user);
        void Deactivate(User user);


        void Save(User user);




    }
}
