// Stand-in for UnityEngine.Rendering.PostProcessing.PostProcessVolume (headless engine stub: holds its profile, draws nothing).
using System.Runtime.CompilerServices;

namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        // Which volume owns a profile read through `profile`. Kept outside the fields: an Instantiate'd copy
        // shares the reference but, as in Unity, makes its own copy of sharedProfile on first read.
        static readonly ConditionalWeakTable<PostProcessProfile, PostProcessVolume> owners = new ConditionalWeakTable<PostProcessProfile, PostProcessVolume>();

        public PostProcessProfile sharedProfile;
        PostProcessProfile internalProfile;

        /// <summary>The volume's own copy of sharedProfile, made on first read; changing it leaves the shared one as it is.</summary>
        public PostProcessProfile profile
        {
            get
            {
                PostProcessVolume owner;
                if (internalProfile == null || !owners.TryGetValue(internalProfile, out owner) || !ReferenceEquals(owner, this))
                {
                    internalProfile = sharedProfile != null ? sharedProfile.Copy() : ScriptableObject.CreateInstance<PostProcessProfile>();
                    owners.AddOrUpdate(internalProfile, this);
                }
                return internalProfile;
            }
            set
            {
                internalProfile = value;
                if (value != null) owners.AddOrUpdate(value, this);
            }
        }
    }
}
