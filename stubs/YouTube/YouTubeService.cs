// Replacement for Google.Apis.YouTube.v3 (not served): the YouTube Data API v3 service with the
// resumable videos.insert upload, built on the served Google.Apis.
using System.Collections.Generic;
using System.IO;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService : BaseClientService
    {
        public YouTubeService(Initializer initializer) : base(initializer)
        {
            Videos = new VideosResource(this);
        }

        public override string Name { get { return "youtube"; } }
        public override string BaseUri { get { return "https://www.googleapis.com/youtube/v3/"; } }
        public override string BasePath { get { return "youtube/v3/"; } }
        public override IList<string> Features { get { return new string[0]; } }
        public VideosResource Videos { get; private set; }

        /// <summary>
        /// Just the upload scope, where the real class lists every YouTube scope.
        /// </summary>
        public static class Scope
        {
            public const string YoutubeUpload = "https://www.googleapis.com/auth/youtube.upload";
        }
    }

    public class VideosResource
    {
        private readonly IClientService service;

        public VideosResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>
        /// videos.insert as a resumable upload of the stream, with the metadata in body.
        /// </summary>
        public InsertMediaUpload Insert(Video body, string part, Stream stream, string contentType)
        {
            return new InsertMediaUpload(service, body, part, stream, contentType);
        }

        public class InsertMediaUpload : ResumableUpload<Video, Video>
        {
            public InsertMediaUpload(IClientService service, Video body, string part, Stream stream, string contentType)
                : base(service, "/upload/" + service.BasePath + "videos", "POST", stream, contentType)
            {
                Body = body;
                Part = part;
            }

            /// <summary>
            /// Only part is declared; the real upload also offers optional query parameters such as
            /// notifySubscribers, which cannot be set here.
            /// </summary>
            [RequestParameter("part", RequestParameterType.Query)]
            public string Part { get; private set; }
        }
    }
}
