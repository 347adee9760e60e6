using System;
using System.Collections.Generic;

namespace PhotoBooth.Base.API
{
	/// <summary>
	/// A file moved through the API as raw bytes with its metadata.
	/// </summary>
	public class APIFile
    {
        public byte[] Bytes { get; set; }
        public string FileName { get; set; }
		/// <summary>
		/// This is an approximation
		/// </summary>
		public List<string> Tags { get; set; }
        public DateTime DateCreated { get; set; } // use file name of file on server as baseline (stored as Date in ImageProcessing)

        public APIFile() { }

        /// <summary>
        /// Stores the given references as they are, including null tags or bytes.
        /// </summary>
        public APIFile(string fileName, DateTime dateCreated, Byte[] bytes, List<string> tags)
        {
			FileName = fileName;
			DateCreated = dateCreated;
			Bytes = bytes;
			Tags = tags;
        }

	}
}
