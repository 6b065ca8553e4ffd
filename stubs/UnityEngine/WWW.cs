// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient (GET, or a multipart POST
// with a form); a coroutine yielding it waits until the answer is in.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value)
        {
            content.Add(new StringContent(value ?? string.Empty), fieldName);
        }

        /// <summary>
        /// Unity's AddBinaryData also takes an optional file name and MIME type; this stub has
        /// neither and always names the part file.dat.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents)
        {
            var part = new ByteArrayContent(contents);
            bool png = contents.Length >= 8 && contents[0] == 0x89 && contents[1] == (byte)'P' && contents[2] == (byte)'N' && contents[3] == (byte)'G';
            part.Headers.ContentType = new MediaTypeHeaderValue(png ? "image/png" : "application/octet-stream");
            content.Add(part, fieldName, "file.dat");
        }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly string m_Url;
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            m_Task = Fetch(form);
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                using (HttpResponseMessage response = form == null ? await s_Client.GetAsync(m_Url) : await s_Client.PostAsync(m_Url, form.content))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
        }

        public override bool keepWaiting { get { return !m_Task.IsCompleted; } }

        // Null on success; set once the request has finished.
        public string error { get { return m_Task.IsCompleted ? m_Error : null; } }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (!m_Task.IsCompleted || m_Error != null) return;
            if (!tex.LoadImage(m_Bytes)) Debug.LogWarning("WWW: " + m_Url + " did not answer a PNG or JPEG image");
        }
    }
}
