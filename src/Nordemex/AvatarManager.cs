/*
 * Tracks the avatar on display and the id selected when the screen opened, so AvatarChanged can
 * tell whether the choice differs. Sprites are looked up by id in the injected settings'
 * avatarOptions. The separate avatarOptions field is the one that AvatarPanel.LoadAvatarOptions
 * fills and AvatarOptionsEqual compares. Init must run, and curAvatar must be set through
 * UpdateCurrentAvatar, before AvatarChanged is called.
 */
using Template.Helpers;
using System;
using UnityEngine;
using Zenject;

namespace Template.Nordemex
{
    public class AvatarManager
    {
        /// <summary>
        /// Currently displayed avatar
        /// </summary>
        public AvatarOptions.Avatar curAvatar;
        [HideInInspector]
        public AvatarOptions avatarOptions;
        /// <summary>
        /// Id of avatar selected at opening
        /// </summary>
        int startingAvatarId;

        LoginManager loginManager;

        public Settings settings = new Settings();

        [Inject]
        public void Construct(Settings settings, LoginManager loginManager)
        {
            this.settings = settings;
            this.loginManager = loginManager;
        }

        public void Init(AvatarOptions.Avatar avatar)
        {
            startingAvatarId = avatar.id;
        }

        /// <param name="avatar">Avatar.</param>
        public void UpdateCurrentAvatar(AvatarOptions.Avatar avatar)
        {
            // A null avatar is ignored, so the previous current avatar stays.
            if(avatar != null)
            curAvatar = avatar;
        }

        /// <summary>
        /// Returns active user's avatar
        /// </summary>
        /// <returns>Avatar.</returns>
        public Sprite ReturnCurrentAvatarSprite()
        {
            return ReturnAvatarSprite(loginManager.activeUserData.userSaveJson.avatarId);
        }

        public Sprite ReturnAvatarSprite(int avatarId)
        {
            // Returns null when no avatar in settings.avatarOptions has this id.
            return settings.avatarOptions.ReturnAvatarById(avatarId) != null ? settings.avatarOptions.ReturnAvatarById(avatarId).sprite : null;
        }

        public bool AvatarOptionsEqual(AvatarOptions avatarOptions)
        {
            return Tools.IsEqualWith<AvatarOptions, AvatarOptions>(this.avatarOptions, avatarOptions);
        }

        public bool AvatarChanged()
        {
            // Compares ids only, so picking another avatar and then the starting one again counts
            // as unchanged.
            return curAvatar.id != startingAvatarId;
        }

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public AvatarOptions avatarOptions = new AvatarOptions();
        }
    }
}
