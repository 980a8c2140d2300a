/*
 * Fills a panel's named slots from an Ftue: text localizers get new ids, placement anchors get
 * prefab instances as children, images get sprites, and a scrim can be shown. AssignReferences
 * turns the inspector lists into name-keyed dictionaries once. Both Awake and Initialize call it,
 * so Initialize works even if it runs before Awake. OnDisable puts every slot back to its blank
 * state, which clears one step's content before the next Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Should be in the world spacecanvas whether visible (active) or not.
    /// Its children should be the different panels you can choose from.
    /// Will be turned off on Awake and must be activated by scripting/events.
    /// </summary>
    public class FtueInitializer : MonoBehaviour
    {
        [System.Serializable]
        public class FITextElement
        {
            public string name;
            public UITextLocalizer localizer;
        }

        [System.Serializable]
        public class FIPlacement
        {
            public string name;
            public RectTransform transform;
        }

        /// <summary>
        /// Ties a slot name from images to its Image and to the sprite it returns to on each reset.
        /// </summary>
        [System.Serializable]
        public class FIImage
        {
            public string name;
            public Image image;
            public Sprite defaultImage;
        }

        [SerializeField]
        private List<FITextElement> m_textList;

        [SerializeField]
        private List<FIPlacement> m_placementList;

        [SerializeField]
        private List<FIImage> m_imageList;

        [SerializeField]
        private Image m_scrim;


        /// <summary>
        /// Built from the lists by AssignReferences and null before that, which is why the reset
        /// methods check for null.
        /// </summary>
        private Dictionary<string, UITextLocalizer> m_texts;
        private Dictionary<string, RectTransform> m_placements;
        private Dictionary<string, Image> m_images;
        private Dictionary<string, Sprite> m_imageDefaults;
        private bool m_referencesAssigned;

        //Assigns references to UI texts and NPC placements based on IDs.
        void Awake()
        {
            AssignReferences();
        }

        private void AssignReferences()
        {
            if (!m_referencesAssigned)
            {
                m_referencesAssigned = true;

                m_texts = new Dictionary<string, UITextLocalizer>(m_textList.Count);
                m_placements = new Dictionary<string, RectTransform>(m_placementList.Count);
                m_images = new Dictionary<string, Image>(m_imageList.Count);
                m_imageDefaults = new Dictionary<string, Sprite>(m_imageList.Count);

                // Dictionary.Add throws on a repeated or null name, so the names within each list
                // must be set and unique.
                foreach (var entry in m_textList)
                {
                    m_texts.Add(entry.name, entry.localizer);
                }

                foreach (var entry in m_placementList)
                {
                    m_placements.Add(entry.name, entry.transform);
                }

                foreach (var entry in m_imageList)
                {
                    m_images.Add(entry.name, entry.image);
                    m_imageDefaults.Add(entry.name, entry.defaultImage);
                }

                ResetTexts();
                ResetImages();
                m_scrim.gameObject.SetActive(false);
            }
        }

        void OnDisable()
        {
            ResetTexts();
            DestroyPlacementObjects();
            ResetImages();
            m_scrim.gameObject.SetActive(false);
        }

        public void Initialize(Ftue data)
        {
            // The dictionaries must exist before any lookup; this builds them if Awake has not run
            // yet, for example while the object is inactive.
            AssignReferences();

            if (null == data) { return; }

            // A target missing from a dictionary is logged and skipped, so the remaining pairs
            // still apply.
            foreach (var pair in data.textKeys)
            {
                Init(pair, m_texts, InitText);
            }
            foreach (var pair in data.placements)
            {
                Init(pair, m_placements, InitPlacement);
            }
            foreach (var pair in data.images)
            {
                Init(pair, m_images, InitImage);
            }
            // The scrim is only switched on here; it goes off again through OnDisable or the first
            // AssignReferences.
            if (data.showScrim)
            {
                m_scrim.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Looks up the slot named by pair.target and hands it, with pair.data, to the handler.
        /// Example: {target "Title", data "MY_TEST_KEY"} with a "Title" entry in m_texts calls
        /// InitText, which sets that localizer's id to "MY_TEST_KEY".
        /// </summary>
        private void Init<T>(Ftue.FtueTuple pair, Dictionary<string, T> dictionary, Action<T, string> handler)
        {
            T target;
            if (dictionary.TryGetValue(pair.target, out target))
            {
                handler(target, pair.data);
            }
            else
            {
                LogIt.Error(typeof(FtueInitializer).Name, "Cannot find target: " + pair.target);
            }
        }

        private void InitText(UITextLocalizer localizer, string id)
        {
            localizer.id = id;
        }

        private void InitPlacement(RectTransform rTransform, string data)
        {
            var prefab = Resources.Load<GameObject>(data);
            if (null == prefab)
            {
                LogIt.Error(typeof(FtueInitializer).Name, "Cannot load \"" + data + "\" from resources.");
                return;
            }

            // Each call adds another child; earlier instances stay until DestroyPlacementObjects
            // runs on disable.
            var instance = Instantiate(prefab);
            // Setting Transform.parent keeps the world position and scale, so both are reset
            // afterwards to sit the instance at the anchor's origin at unit local scale.
            instance.transform.parent = rTransform;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        private void InitImage(Image image, string data)
        {
            var sprite = Resources.Load<Sprite>(data);
            if (null == sprite)
            {
                LogIt.Error(typeof(FtueInitializer).Name, "Cannot load \"" + data + "\" from resources.");
                return;
            }

            image.sprite = sprite;
        }

        private void ResetTexts()
        {
            if (null != m_texts)
            {
                foreach (var pair in m_texts)
                {
                    pair.Value.id = "MISSING";
                }
            }
        }

        private void DestroyPlacementObjects()
        {
            if (null == m_placements) { return; }

            foreach (var pair in m_placements)
            {
                var placement = pair.Value;

                // Children are gathered first and then destroyed, so the destroy loop does not
                // walk the transform's live child list.
                var children = new List<Transform>(placement.childCount);
                foreach (Transform child in placement)
                {
                    children.Add(child);
                }

                for (int i = 0; i < children.Count; i++)
                {
                    Destroy(children[i].gameObject);
                }
            }
        }

        private void ResetImages()
        {
            if (null == m_images) { return; }
            foreach (var pair in m_images)
            {
                // This lookup finds its key because both image dictionaries were filled with the
                // same names.
                pair.Value.sprite = m_imageDefaults[pair.Key];
            }
        }
    }
}
