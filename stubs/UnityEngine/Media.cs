// Stand-in for the Unity engine (UnityEngine): sprites, textures, animation, audio, particles, cameras,
// asset bundles and web requests. Nothing is drawn or heard: art is a blank placeholder, an animation clip plays
// for its length (its curves evaluated linearly), a sound plays for its clip's length, a bundle is a text file of
// asset names, and a web request reads file:// URLs only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }

        public int height { get; private set; }

        /// <summary>Reads the size of a PNG image.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the PNG header's width and height are read, and no pixels are kept; a JPG,
            // which Unity's LoadImage also accepts, returns false here.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds
        {
            get
            {
                var scale = transform.localScale;
                // Unity reads the sprite's pixelsPerUnit and gives world-space bounds centred on
                // the renderer; this stub fixes 100 pixels a unit and sets only the size, so the
                // centre stays at zero.
                var ppu = 100f;
                return new Bounds { size = sprite == null ? Vector3.zero : new Vector3(sprite.rect.width / ppu * scale.x, sprite.rect.height / ppu * scale.y, 0) };
            }
        }
    }

    /// <summary>Stand-in: the sprites of its parent's other children are seen only inside it (as with VisibleInsideMask).</summary>
    public class SpriteMask : Renderer
    {
        public Sprite sprite;

        /// <summary>Whether the sprite's centre is inside the mask (100 pixels a unit, as SpriteRenderer.bounds).</summary>
        internal bool Shows(SpriteRenderer renderer)
        {
            var offset = renderer.transform.position - transform.position;
            return Math.Abs(offset.x) < sprite.rect.width / 200f * transform.localScale.x && Math.Abs(offset.y) < sprite.rect.height / 200f * transform.localScale.y;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            if (time <= keys[0].time)
                return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1];
                    var b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationClip : Object
    {
        internal Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

        public bool legacy { get; set; }

        public float length
        {
            get { return curves.Values.Select(c => c.keys.Last().time).DefaultIfEmpty(0).Max(); }
        }

        /// <summary>Only the transform's own localScale is animated here.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            curves[propertyName] = curve;
        }

        internal void Apply(Transform transform, float time)
        {
            foreach (var curve in curves)
            {
                var value = curve.Value.Evaluate(time);
                var vector = transform.localScale;
                // A curve for any property other than localScale.x or localScale.y is written to
                // localScale.z, whatever property it names.
                if (curve.Key == "localScale.x") vector.x = value;
                else if (curve.Key == "localScale.y") vector.y = value;
                else vector.z = value;
                transform.localScale = vector;
            }
        }
    }

    public sealed class Animation : Behaviour
    {
        Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        AnimationClip _playing;
        float _time;

        public bool playAutomatically { get; set; }

        public bool isPlaying
        {
            get { return _playing != null; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _clips[newName] = clip;
        }

        public bool Play(string animation)
        {
            AnimationClip clip;
            if (!_clips.TryGetValue(animation, out clip))
                return false;
            _playing = clip;
            _time = 0;
            clip.Apply(transform, 0);
            return true;
        }

        public void Stop()
        {
            _playing = null;
        }

        public void Stop(string name)
        {
            AnimationClip clip;
            if (_clips.TryGetValue(name, out clip) && clip == _playing)
                _playing = null;
        }

        internal override void Tick()
        {
            if (_playing == null)
                return;
            _time += Time.deltaTime;
            _playing.Apply(transform, Math.Min(_time, _playing.length));
            if (_time >= _playing.length)
                _playing = null;
        }

        internal override void Cloned()
        {
            _clips = new Dictionary<string, AnimationClip>(_clips);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        bool _playing, _paused;
        float _time;

        public AudioClip clip;
        public bool mute;

        public bool isPlaying
        {
            get { return _playing && !_paused; }
        }

        public void Play()
        {
            _playing = clip != null;
            _paused = false;
            _time = 0;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Pause()
        {
            _paused = true;
        }

        public void UnPause()
        {
            _paused = false;
        }

        internal override void Tick()
        {
            if (!isPlaying)
                return;
            _time += Time.deltaTime;
            if (_time >= clip.length)
                _playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            // Unity returns the first enabled camera tagged MainCamera; this stub returns whatever
            // camera FindObjectOfType finds, tagged or not.
            get { return Object.FindObjectOfType<Camera>(); }
        }
    }

    public class Canvas : Behaviour
    {
    }

    /// <summary>A bundle here is a text file, one asset name a line; each asset loads as a blank placeholder.</summary>
    public class AssetBundle : Object
    {
        Dictionary<string, Object> _assets;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var names = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0);
            return new AssetBundle
            {
                name = Path.GetFileName(path),
                _assets = names.ToDictionary(n => n, n => (Object)Sprite.Create(new Texture2D(100, 100) { name = n }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f)))
            };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            Object asset;
            return _assets.TryGetValue(name, out asset) ? asset as T : null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return _assets.Values.OfType<T>().ToArray();
        }
    }

    /// <summary>A web request: file:// URLs are read, anything else fails, as there is no network here.</summary>
    public class WWW : IEnumerator, IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            try
            {
                var uri = new Uri(url);
                if (!uri.IsFile)
                    throw new IOException("Cannot resolve destination host");
                bytes = File.ReadAllBytes(uri.LocalPath);
                text = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string url { get; private set; }

        public string error { get; private set; }

        public string text { get; private set; }

        public byte[] bytes { get; private set; }

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
                texture.LoadImage(bytes);
                return texture;
            }
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return false;
        }

        void IEnumerator.Reset()
        {
        }

        /// <summary>Lets go of what was downloaded.</summary>
        public void Dispose()
        {
            bytes = null;
            text = null;
        }
    }
}
