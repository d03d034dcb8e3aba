/*
 * Each frame, shows the active or the inactive sprite depending on whether the Character's area
 * mask holds this Layer's bit, and turns a click into adding or removing that bit.
 */
using NavmeshTest;
using UnityEngine;

namespace NavmeshTest
{
    public class LayerControllButton : MonoBehaviourExt
    {

        public UISprite ActiveView;
        public UISprite InactiveView;

        public Character Character;
        public Layer Layer;

        protected void Awake() 
        {
            CheckProperty (ActiveView, "ActiveView");
            CheckProperty (InactiveView, "InactiveView");

            CheckProperty(Character, "Character");

        }

        protected void Update ()
        {
            if ((Character.Layers & (int)Layer) == 0) 
            {
                ActiveView.gameObject.SetActive(false);
                InactiveView.gameObject.SetActive(true);
            } 
            else 
            {
                ActiveView.gameObject.SetActive(true);
                InactiveView.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A click reported from the active sprite, which is shown only while the bit is set,
        /// removes the layer; any other object adds it.
        /// </summary>
        public void ClickButtton (GameObject o)
        {
            if (o == ActiveView.gameObject) 
            {
                Character.RemoveLayer(Layer);
            } 
            else 
            {
                Character.AddLayer(Layer);
            }
        }
    }
}
