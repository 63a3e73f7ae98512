// Stand-in for UnityEngine.AssetBundle and AssetBundleCreateRequest (Unity engine): the bundle's
// contents are not read; its main asset and what LoadAsset gives are blank placeholders.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        Object mainAsset_;

        /// <summary>A blank placeholder prefab, made when first asked for.</summary>
        public Object mainAsset { get { return mainAsset_ ?? (mainAsset_ = LoadAsset(name, typeof(GameObject))); } }

        public static AssetBundle LoadFromMemory(byte[] binary) { return new AssetBundle { name = "AssetBundle" }; }
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary) { return new AssetBundleCreateRequest(LoadFromMemory(binary)); }

        public Object LoadAsset(string assetName, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = GameObject.NewAsset(assetName);
                go.placeholder = true;
                return type == typeof(GameObject) ? go : (Object)go.GetComponent(type);
            }
            var o = (Object)Activator.CreateInstance(type);
            o.name = assetName;
            return o;
        }

        /// <summary>With true, the assets loaded from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && mainAsset_ != null) DestroyImmediate(mainAsset_);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }
        public AssetBundle assetBundle { get; private set; }
    }
}
