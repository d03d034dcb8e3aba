/*
 * Loads a character's avatar prefabs per emotion from resources and caches them. A role exists
 * only if its default emotion loads, which gives GetEmotionPrefab a fallback for any emotion it
 * cannot load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StoryTailing
{
    public class Role
    {
        public const string DefaultEmotion = "default";
        private string name;
        private readonly Dictionary<string, GameObject> emotionPrefabs = new Dictionary<string, GameObject>();

        // Init

        bool Init(string name)
        {
            this.name = name;
            return LoadEmotionPrefab(DefaultEmotion);
        }

        // Public methods

        public virtual GameObject GetEmotionPrefab(string emotion)
        {
            GameObject emotionPrefab;
            if (emotionPrefabs.TryGetValue(emotion, out emotionPrefab))
                return emotionPrefab;

            if (LoadEmotionPrefab(emotion))
                return emotionPrefabs[emotion];

            return emotionPrefabs[DefaultEmotion];
        }

        public bool LoadEmotionPrefab(string emotion)
        {
            // For name Guard and emotion angry, the path is DialogAvatars/Guard/angry.
            string path = string.Format(DialogManager.ResourceParhToAvatars + "{0}/{1}", name, emotion);
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogWarning(string.Format("Failed to load avatar from resources for Name: {0}, Emotion: {1}", name, emotion));
                return false;
            }
            // Dictionary.Add throws on a repeated key, so this must run only for an emotion not
            // yet cached.
            emotionPrefabs.Add(emotion, prefab);
            return true;
        }

        public static Role GetInstance(string name)
        {
            var result = new Role();
            if (result.Init(name))
                return result;
            // null tells DialogManager.RegisterRole that the role is missing.
            return null;
        }
    }
}
