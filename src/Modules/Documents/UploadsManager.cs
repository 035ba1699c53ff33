/*
 * Keeps a shared queue of photos being sent and drives each upload. A file is added and announced,
 * then uploaded through the API client; on success it is removed from the queue, marked uploaded
 * and announced both on the file itself and on the manager. A failed upload stays in Data with
 * IsUploaded false.
 */
using System;
using System.Collections.Generic;
using Acquisition.Modules.Documents.Models;
using Cegid.Api.CashManager;

namespace Acquisition.Modules.Documents
{
    /// <summary>The photos queued for upload.</summary>
    public class UploadsManager
    {
        public static UploadsManager Instance { get; } = new UploadsManager();

        public List<UploadFile> Data { get; } = new List<UploadFile>();

        public event EventHandler<UploadFile> DidAddNewFile;
        public event EventHandler<UploadFile> DidCompletedFileUpload;
        public event EventHandler<UploadFile> DidFailedFileUpload;

        /// <summary>Queues the file and uploads it; a sent file leaves the queue.</summary>
        public async void AddNewFile(UploadFile file)
        {
            Data.Add(file);
            DidAddNewFile?.Invoke(this, file);

            var result = await CashManagerApi.Instance.UploadDocument(file.Bytes, file.Filename, file.Type, file.Category);
            if (result.HaveError)
            {
                DidFailedFileUpload?.Invoke(this, file);
                return;
            }

            Data.Remove(file);
            file.IsUploaded = true;
            // The file's own handler fires before the manager's event, with the file as sender.
            file.DidUploadCompleted?.Invoke(file, EventArgs.Empty);
            DidCompletedFileUpload?.Invoke(this, file);
        }
    }
}
