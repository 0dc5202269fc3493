// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessVolume (headless engine stub: holds its profile, draws nothing).
using System;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        // The volume's own copy, made on first read of `profile`; an Instantiate'd copy makes its own.
        [NonSerialized] PostProcessProfile internalProfile;

        /// <summary>The volume's own copy of sharedProfile, made on first read; changing it leaves the shared one as it is.</summary>
        public PostProcessProfile profile
        {
            get
            {
                if (internalProfile == null)
                    internalProfile = sharedProfile != null ? sharedProfile.Copy() : ScriptableObject.CreateInstance<PostProcessProfile>();
                return internalProfile;
            }
        }
    }
}
