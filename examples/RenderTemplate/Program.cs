/*
 * Renders one local photo through the LargeScreen preset and prints the saved file's path. It
 * takes exactly two arguments and returns 1 without them. The photo's URL is a file URI made from
 * its absolute path. The output folder is created before SaveFile writes into it; CreateDirectory
 * leaves an existing folder as it is.
 */
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Models.Template;
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotoBooth.Examples.RenderTemplate
{
    /// <summary>
    /// Renders a guest photo through the LargeScreen preset and prints the JPEG's path.
    /// Usage: RenderTemplate.exe PHOTO OUTPUT_FOLDER
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: RenderTemplate.exe PHOTO OUTPUT_FOLDER");
                return 1;
            }

            var photo = new Photo
            {
                URL = new Uri(Path.GetFullPath(args[0])).AbsoluteUri,
                DateCreated = File.GetCreationTimeUtc(args[0]),
            };
            var info = new TemplateInfo { Photos = new List<Photo> { photo } };
            var template = new TestTemplate().GenerateTemplate(GenTemplateType.LargeScreen, 0, "LargeScreen", null);

            Directory.CreateDirectory(args[1]);
            template.RenderImage(info);
            Console.WriteLine(template.SaveFile(args[1], info));
            return 0;
        }
    }
}
