using System;
using UnityEngine;
using Spine;

namespace Spine
{
    public interface TextureLoader
    {
        void Load(AtlasPage page, String path);

        /** Called when the atlas is disposed to free any native texture resources. */
        void Unload(object texture);
    }

    /// <summary>
    /// MirroredRepeat is zero, so an unset wrap value defaults to it, not ClampToEdge.
    /// </summary>
    public enum TextureWrap {
        MirroredRepeat, ClampToEdge, Repeat
    }
}
