using System;

namespace Acquisition.Modules.Documents.Models
{
    /// <summary>A photo to upload, or one already sent and kept in the storage folder.</summary>
    public class UploadFile
    {
        public string Filename { get; set; }
        public string FilePath { get; set; }
        public byte[] Bytes { get; set; }
        public DateTime Date { get; set; }
        /// <summary>"purchases" or "sales".</summary>
        public string Type { get; set; }
        public string Category { get; set; }
        public string Size { get; set; }
        public bool IsUploaded { get; set; }

        /// <summary>Raised with this file as sender once the API has it.</summary>
        public EventHandler DidUploadCompleted;
    }
}
