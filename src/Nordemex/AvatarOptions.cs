/*
 * Holds the list of avatars, with lookups by id or by name, and a wrapper that puts the options
 * under a single avatarOptions field. Category describes a group with its own id, text and image
 * reference.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Template.Helpers;

namespace Template.Nordemex {
    [Serializable]
    public class AvatarOptions
    {
        [Serializable]
        public class Avatar
        {
            public int                  id;
            public string               name;
            public string               description;
            public string               imageUrl;
            public int                  categoryId;
            public Sprite               sprite;
            public int                  order;
        }

        [Serializable]
        public class Category
        {
            public int                  id;
            public string               name;
            public string               description;
            public string               imageUrl;
            /// <summary>
            /// Kept out of serialization, so this sprite is only ever set at run time.
            /// </summary>
            [NonSerialized]
            public Sprite               sprite;
        }

        public int                      version;
        public List<Avatar>             avatars         = new List<Avatar>();

        public Avatar ReturnAvatarById(int id)
        {
            // FirstOrDefault returns null when nothing matches and the first entry when ids
            // repeat; the name lookup below works the same way, comparing names exactly.
            return avatars.FirstOrDefault(item => item.id == id);
        }

        public Avatar ReturnAvatarByName(string name)
        {
            return avatars.FirstOrDefault(item => item.name == name);
        }       
    }

    [Serializable]
    public class RootAvatarOptions
    {
        public AvatarOptions avatarOptions;

        /// <summary>
        /// The empty constructor lets a deserializer create an instance before filling
        /// avatarOptions.
        /// </summary>
        public RootAvatarOptions()
        { }

        /// <summary>
        /// Stores the result of Tools.CloneJson on the given options.
        /// </summary>
        public RootAvatarOptions(AvatarOptions avatarOptions)
        {
            this.avatarOptions = Tools.CloneJson<AvatarOptions>(avatarOptions);
        }
    }
}
