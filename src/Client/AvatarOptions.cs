/*
 * Holds the avatar catalogue sent by the server: avatar images, background colours and categories,
 * each looked up by id. Background colours reuse the Avatar shape, and categoryId links an avatar
 * to a Category. RootAvatarOptions wraps the catalogue under an avatarOptions member for JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

namespace Template.Client
{
    [Serializable]
    public class AvatarOptions
    {
        public int version;
        public List<AvatarOptions.Avatar> avatars = new List<Avatar>();
        public List<AvatarOptions.Avatar> backColors = new List<Avatar>();
        public List<AvatarOptions.Category> categories = new List<Category>();
        
        [Serializable]
        public class Avatar
        {
            public int id;
            public string name;
            public string description;
            public string imageUrl;
            public int categoryId;
            
            /// <summary>
            /// [NonSerialized] keeps the sprite out of serialized data, so it is never filled from
            /// the JSON.
            /// </summary>
            [NonSerialized] public Sprite sprite;

            public string ReturnSpriteFileName()
            {
                // System.Uri throws on a null or relative imageUrl. For an absolute URL whose path
                // ends in /avatars/cat.png, the result is cat.png.
                var _uri = new System.Uri(imageUrl);
                return Path.GetFileName(_uri.LocalPath);
            }

        }
        
        [Serializable]
        public class Category
        {
            public int id;
            public string name;
            public string description;
            public string imageUrl;

            [NonSerialized] public Sprite sprite;
        }
        
        /// <summary>
        /// Each lookup returns the first entry with that id, or null when none matches.
        /// </summary>
        public Avatar ReturnAvatarById(int id)
        {
            return avatars.FirstOrDefault(Item => Item.id == id);
        }

        public Avatar ReturnBackColorById(int id)
        {
            return backColors.FirstOrDefault(Item => Item.id == id);
        }

        public Category ReturnCategoryById(int id)
        {
            return categories.FirstOrDefault(Item => Item.id == id);
        }
    }
    
    [Serializable]
    public class RootAvatarOptions
    {
        public AvatarOptions avatarOptions;

        public RootAvatarOptions()
        {
            
        }

        public RootAvatarOptions(AvatarOptions avatarOptions)
        {
            this.avatarOptions = Helpers.Tools.CloneJson(avatarOptions);
        }
    }
}
