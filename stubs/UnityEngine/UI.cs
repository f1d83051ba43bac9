// A plain stand-in for the Unity engine's UI: graphics that fade their alpha, texts and raw images.
using System.Collections;

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        private int m_fades;

        /// <summary>Fades the CanvasRenderer's alpha to the value over the duration; a new fade ends the last.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) {
            Engine.StartCoroutine(this, Fade(GetComponent<CanvasRenderer>(), alpha, duration, ++m_fades));
        }

        private IEnumerator Fade(CanvasRenderer renderer, float alpha, float duration, int fade) {
            float from = renderer.GetAlpha();
            for (float t = 0f; t < duration && fade == m_fades; t += Time.deltaTime) {
                renderer.SetAlpha(from + (alpha - from) * t / duration);
                yield return null;
            }
            if (fade == m_fades)
                renderer.SetAlpha(alpha);
        }
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class RawImage : Graphic {
        public Texture texture;
    }
}
