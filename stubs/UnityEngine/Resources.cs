// Stand-in for the engine's Resources: Load<T>(path) reads the asset from a part's Assets folder (the path taken
// as is, or under Assets/Resources/): a ScriptableObject from its JSON file (<path>.json, via
// SerializedFields.Do_LoadAsset), a Texture2D or Sprite from <path>.png/.jpg. A Texture2D or Sprite without an image
// file here (the images don't ship with the scripts) is a blank placeholder named after the path, as a serialized
// image field gets. Anything else, or a missing ScriptableObject asset, gives null, as a missing resource does.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => load(path, typeof(T)) as T;

        static Object load(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return SerializedFields.Do_LoadAsset(type, path) ?? SerializedFields.Do_LoadAsset(type, "Resources/" + path);
            if (type != typeof(Texture2D) && type != typeof(Sprite)) return null;

            Texture2D texture = new Texture2D { name = name };
            string file = find_image(path) ?? find_image("Resources/" + path);
            if (file != null) texture.LoadImage(File.ReadAllBytes(file));
            if (type == typeof(Texture2D)) return texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        static string find_image(string path) => SerializedFields.Do_FindAssetFile(path + ".png") ?? SerializedFields.Do_FindAssetFile(path + ".jpg");
    }
}
