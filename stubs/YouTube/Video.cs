// Replacement for Google.Apis.YouTube.v3.Data (not served): the video resource fields that the
// upload sends and reads back.
using Google.Apis.Requests;
using Newtonsoft.Json;

namespace Google.Apis.YouTube.v3.Data
{
    /// <summary>
    /// Only these four fields exist here, so fields the API also returns, such as kind or
    /// statistics, are dropped when a response is read.
    /// </summary>
    public class Video : IDirectResponseSchema
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("snippet")]
        public VideoSnippet Snippet { get; set; }
        [JsonProperty("status")]
        public VideoStatus Status { get; set; }
        [JsonProperty("etag")]
        public string ETag { get; set; }
    }

    public class VideoSnippet : IDirectResponseSchema
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("etag")]
        public string ETag { get; set; }
    }

    public class VideoStatus : IDirectResponseSchema
    {
        [JsonProperty("privacyStatus")]
        public string PrivacyStatus { get; set; }
        [JsonProperty("etag")]
        public string ETag { get; set; }
    }
}
