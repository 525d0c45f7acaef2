// Stand-in of Unity's UI, events, scene management and networking, not Unity itself. Web requests
// read files: https://HOST/PATH is HOST/PATH under the folder that the setting UNITY_WEB_ROOT names.
using System;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        private UnityAction _calls;

        public void AddListener(UnityAction call) {
            _calls += call;
        }

        public void Invoke() {
            _calls?.Invoke();
        }
    }
}

namespace UnityEngine.UI {
    public class Image : Behaviour {
        public Sprite sprite;
        public Texture mainTexture => sprite == null ? null : new Texture2D { name = sprite.name };
    }

    public class RawImage : Behaviour {
        public Texture texture;
    }

    public class Text : Behaviour {
        public string text;
    }

    public class Button : Behaviour {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
    }

    public static class SceneManager {
        // Takes effect at the end of the frame, as in Unity.
        public static void LoadScene(string sceneName) {
            // Any name is accepted here; Unity logs an error for a scene that isn't in the build
            // and loads nothing.
            Engine._nextScene = sceneName;
        }

        public static Scene GetActiveScene() {
            return new Scene { name = Engine._sceneName };
        }
    }
}

namespace UnityEngine.Networking {
    public class UnityWebRequestAsyncOperation : AsyncOperation {
    }

    public class DownloadHandler {
        public string text;

        internal virtual void Receive(string file) {
            text = File.ReadAllText(file);
        }
    }

    public class DownloadHandlerTexture : DownloadHandler {
        private Texture2D _texture;

        internal override void Receive(string file) {
            _texture = new Texture2D { name = Path.GetFileName(file) };
        }

        public static Texture2D GetContent(UnityWebRequest request) {
            return ((DownloadHandlerTexture)request.downloadHandler)._texture;
        }
    }

    public class UnityWebRequest : IDisposable {
        public const string kHttpVerbGET = "GET";
        private readonly Uri _uri;
        public string method = kHttpVerbGET;
        public DownloadHandler downloadHandler = new DownloadHandler();
        public bool isNetworkError;
        public bool isHttpError;
        public string error;

        public UnityWebRequest(string url) {
            _uri = new Uri(url);
        }

        public static UnityWebRequest Get(string url) {
            return new UnityWebRequest(url);
        }

        // No folder set, or none for the host: a network error; no such file: an HTTP error.
        public UnityWebRequestAsyncOperation SendWebRequest() {
            // Completes at once, so the returned operation is already done; Unity sends the
            // request in the background and finishes it in a later frame.
            string root = Environment.GetEnvironmentVariable("UNITY_WEB_ROOT");
            string host = root == null ? null : Path.Combine(root, _uri.Host);
            string file = host == null ? null : Path.Combine(host, _uri.AbsolutePath.TrimStart('/'));
            if (!Directory.Exists(host)) {
                isNetworkError = true;
                error = "Cannot resolve destination host";
            } else if (!File.Exists(file)) {
                isHttpError = true;
                error = "HTTP/1.1 404 Not Found";
            } else {
                downloadHandler.Receive(file);
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        // Lets go of the received data, as the engine frees its buffers.
        public void Dispose() {
            downloadHandler = null;
        }
    }

    public static class UnityWebRequestTexture {
        public static UnityWebRequest GetTexture(string uri) {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
