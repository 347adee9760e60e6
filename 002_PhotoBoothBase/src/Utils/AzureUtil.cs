using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using System.IO;

namespace PhotoBooth.Base.Utils
{
    /// <summary>
    /// Stores files in Azure blob storage, whose connection string is the setting "Storage" of the
    /// section DB:Connections.
    /// </summary>
    public static class AzureUtil
    {
        /// <summary>
        /// Uploads the bytes as the blob at path in the container and returns the blob's URL. An
        /// existing blob is replaced only when overwrite is set; otherwise the upload throws.
        /// </summary>
        public static string SaveFileToCDN(string container, string path, byte[] bytes, string contentType, bool overwrite)
        {
            var containerClient = new BlobContainerClient(ConfigUtil.GetConnectionString("Storage", true, "DB:Connections"), container);
            containerClient.CreateIfNotExists(PublicAccessType.Blob);

            var blob = containerClient.GetBlobClient(path);
            var options = new BlobUploadOptions
            {
                HttpHeaders = new BlobHttpHeaders { ContentType = contentType },
                Conditions = overwrite ? null : new BlobRequestConditions { IfNoneMatch = ETag.All },
            };

            using (var stream = new MemoryStream(bytes))
            {
                blob.Upload(stream, options);
            }

            return blob.Uri.ToString();
        }
    }
}
