/*
 * Shows the ad panel built from a prefab: Setup fills the images, texts and button callbacks, and
 * Show makes the panel visible at full opacity. When CloudAtlas.autoDisappearSeconds is positive,
 * Show starts a coroutine that waits that long, fades the CanvasGroup alpha to zero over about a
 * second and then calls CloudAtlas.Hide. Clicks go through the callbacks stored by Setup, so one
 * instance can be reused for later ads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CA
{
    public class Display : MonoBehaviour
    {
        public RectTransform panel;
        
        public Image image;
        public Image icon;
        public Text  appName;
        public Text  catagory;
        public Text  des;
        
        public Button close;
        public Button download;

        private Action _onClose;
        private Action _onDownload;

        [SerializeField]
        private AnimationCurve _curve;

        private float _t;

        private CanvasGroup _canvasGroup;

        private void Awake()
        {
            // Listeners are added once and read the callback fields at click time, so each Setup
            // replaces what the buttons do.
            this.close.onClick.AddListener(() =>
            {
                if (_onClose != null)
                {
                    _onClose();
                }
            });
            
            this.download.onClick.AddListener(() =>
            {
                if (_onDownload != null)
                {
                    _onDownload();
                }
            });
        }

        private void SetLayer(int layer)
        {
            SetLayer(gameObject, layer);
        }

        private void SetLayer(GameObject o, int layer)
        {
            o.layer = layer;
            foreach (Transform child in o.transform)
            {
                SetLayer(child.gameObject, layer);
            }
        }

        public void Setup(Texture2D texture, Texture2D iconTex, string appName, string catagory, string des,Action onClose, Action onDownload)
        {
            // texture must not be null, since its size is read; a null icon keeps the previous
            // sprite.
            image.sprite = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),Vector2.zero);
            if (iconTex != null)
            {
                icon.sprite = Sprite.Create(iconTex,new Rect(0,0,iconTex.width,iconTex.height),Vector2.zero);
            }

            this.appName.text = appName;
            this.catagory.text = catagory;
            this.des.text = des;
            _onClose = onClose;
            _onDownload = onDownload;
            
        }

        public void Show()
        {   
            gameObject.SetActive(true);
            canvasGroup.alpha = 1;

            _t = 0;
            if (autoDisappear)
            {
                // Fadeout reads autoDisappearSeconds when it starts, so the value must be set
                // before Show.
                StartCoroutine(Fadeout());
            }
            
        }

        private IEnumerator AnimMove()
        {
            while (true)
            {
                var t = _curve.Evaluate(_t);
                var pos = new Vector2(0,Screen.height) * (1 - t);
                panel.anchoredPosition = pos;
                _t += Time.deltaTime * 3;
                yield return null;
            }
        }

        private bool autoDisappear
        {
            get
            {
                return CloudAtlas.autoDisappearSeconds > 0;
            }
        }

        /// <summary>
        /// Finds or adds a CanvasGroup on first use, so the prefab works without one.
        /// </summary>
        private CanvasGroup canvasGroup
        {
            get
            {
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }

                if (_canvasGroup == null)
                {
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }

        private IEnumerator Fadeout()
        {
            yield return new WaitForSeconds(CloudAtlas.autoDisappearSeconds);

            float t = 1;
            
            while (true)
            {
                canvasGroup.alpha = t;

                // Alpha falls by 1 per second: at 60 fps each frame lowers it by about 0.0167,
                // dropping below zero after about 60 frames.
                t -= 1 * Time.deltaTime;

                if (t < 0)
                {
                    break;
                }
                
                yield return null;
            }


            canvasGroup.alpha = 0;
            // The static Hide deactivates this object but does not call the onHide passed to
            // CloudAtlas.Show.
            CloudAtlas.Hide();
            
        }
    }
}
