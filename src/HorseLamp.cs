/*
 * Runs a scrolling banner through a state machine in Update that polls the message, loop count and
 * new-message flag held in AbstractNetworkAction. When STOP sees a flagged, non-empty message,
 * SplitHorseLampText turns it into SysFontText clones of the template text under HorseL. The
 * clones are laid out left to right from x 300. TEXTIN then slides them left each frame until the
 * last one leaves. TEXTOUT either rebuilds the clones for another pass or falls back to STOP,
 * which hides the background and destroys the clones unless a new message is flagged.
 */
using UnityEngine;
using System.Collections;

public class HorseLamp : MonoBehaviour
{
        #region Field
        public SysFontText text;                        //显示信息的文字框 
        public exSprite back;                             //背景板
        public Transform HorseL;
        public Transform Mu;
        public SysFontText TemptextText; 
        public float zoffset;
        public enum HORSELAMP_STATE
        {
            BANNERIN,                               // 漂移背景板移进
            TEXTIN,                                 // 文字移进
            TEXTOUT,                                // 文字移出
            BANNEROUT,                              // 漂移背景板移出
            STOP,
        }
        public ArrayList TextList = new ArrayList();
        public int m_nLoopCount;

        private HORSELAMP_STATE state;                  //当前漂移字幕状态
        private float fspeed;                           //漂移速度
        private float fbannerspeed;                     //背景板漂移速度
        private int  curTextCount;
        private string horselamp;
        private int interWith;
        private float Texthight;
        #endregion Field


        #region Function
        /// <summary>
        /// Splits the message on "@@" into segments, one cloned SysFontText per segment, replacing
        /// any earlier clones. A segment may start with a decimal color value followed by "@". That
        /// value sets the clone's color, and the shown text starts two characters past the "@".
        /// </summary>
        private void SplitHorseLampText(string horsel)
        {
            GameObject go;
            int index = 0;
            // Earlier clones are destroyed first, so each call leaves only the new segments in
            // TextList.
            for (int i = 0; i < TextList.Count; i++)
            {
                Destroy(((SysFontText)TextList[i]).gameObject);
            }
            TextList.Clear();
            index = horsel.IndexOf("@@");
            string value = "";
            string tempStr = horsel;
            int intercount = 0;
            int newWith = 0;
            string ColorStr;
            int ColorInt;
            float R, G, B, A = 1;
            int IsColor = 0;
            int cou = 0;
            cou = 0;
            // The loop runs only while "@@" sits after position 0. A message beginning with "@@"
            // skips it, and all of its text goes to the trailing block below.
            while (index > 0)
            {
                go = Instantiate(text.gameObject) as GameObject;
                SysFontText setText = go.GetComponent<SysFontText>();
                setText.transform.parent = HorseL;
                value = tempStr.Substring(0, index);
                setText.Text = value;
                // A "@" at index 0 is not read as a color prefix, and the segment keeps its whole
                // text.
                IsColor = value.IndexOf("@");
                if (IsColor > 0)
                {
                    ColorStr = value.Substring(0, IsColor);
                    int.TryParse(ColorStr, out ColorInt);
                    // The value is packed as 0xRRGGBB, so 16711680 gives R = 255/255 = 1, G = 0, B
                    // = 0, which is pure red. A prefix that fails to parse leaves ColorInt at 0,
                    // so the text turns black.
                    R = ((ColorInt >> 16) & 0xff) / 255.0f;
                    G = ((ColorInt >> 8) & 0xff) / 255.0f;
                    B = (ColorInt & 0xff) / 255.0f;
                    A = 1.0f;
                    setText.FontColor = new Color(R, G, B, A);
                    setText.Text = value.Substring(IsColor + 2);
                    Debug.Log("aaaaaaaaaaaaaaaaaaaaaaaaaaa@@@@@" + ColorStr);
                    Debug.Log("aaaaaaaaaaaaaaaaaaaaaaaaaaa@@@@@" + setText.Text);
                }
                // Width is estimated at 24 units per character of the shown text, after any color
                // prefix is stripped.
                newWith = setText.Text.Length * 24;
                // Each segment starts after the widths of all earlier ones plus a 130 gap per
                // earlier segment. Segments of 5 and 3 characters sit at x 300 and 300 + 120 + 130
                // = 550.
                Vector3 pos = new Vector3(300 + intercount + cou * interWith, 0, zoffset);
                setText.transform.localPosition = pos;
                intercount += newWith;
                TextList.Add(setText);
                tempStr = tempStr.Substring(index + 2);
                index = tempStr.IndexOf("@@");
                cou++;
            }
            // Text after the last "@@", or the whole message when it has none, gets the same
            // treatment. Because cou already counts the earlier segments, the spacing continues
            // unbroken.
            if (tempStr != string.Empty)
            {
                go = Instantiate(text.gameObject) as GameObject;
                SysFontText setText = go.GetComponent<SysFontText>();
                setText.transform.parent = HorseL;
                setText.Text = tempStr;

                IsColor = tempStr.IndexOf("@");
                if (IsColor > 0)
                {
                    ColorStr = tempStr.Substring(0, IsColor);
                    int.TryParse(ColorStr, out ColorInt);
                    R = ((ColorInt >> 16) & 0xff) / 255.0f;
                    G = ((ColorInt >> 8) & 0xff) / 255.0f;
                    B = (ColorInt & 0xff) / 255.0f;
                    A = 1.0f;
                    setText.FontColor = new Color(R, G, B, A);
                    setText.Text = tempStr.Substring(IsColor + 2);
                    Debug.Log("aaaaaaaaaaaaaaaaaaaaaaaaaaa@@@@@" + ColorStr);
                    Debug.Log("aaaaaaaaaaaaaaaaaaaaaaaaaaa@@@@@" + setText.Text);
                }
                newWith = setText.Text.Length * 24;
                Vector3 pos = new Vector3(300 + intercount + cou * interWith, 0, zoffset);
                setText.transform.localPosition = pos;
                intercount += newWith;
                TextList.Add(setText);

            }

            Debug.Log("tttttttttttttttttttttttttt" + TextList.Count);

        }

        void Awake()
        {
        }

        void Start()
        {
            Color color = Color.yellow;
            Texthight = 0;
            m_nLoopCount = 0;
            state = HORSELAMP_STATE.STOP;
            fspeed = 100.0f;                                                                //漂移速度
            fbannerspeed = 2000.0f;                                                         //漂移速度
            text.Text = AbstractNetworkAction.HORSELAMP;
            text.FontColor = color;
            
            Vector3 pos = new Vector3(800, Texthight, 0);
            back.transform.localPosition = pos;
             pos = new Vector3(300, Texthight, zoffset);
            text.transform.localPosition = pos;
            interWith = 130;
            zoffset = -20;
            Camera cam = GameManager.GetInstance().UICamera;

            Vector3 temp_pos = new Vector3(0.0f, (float)Screen.height, 0.0f);

            Vector3 worldPoint = cam.ScreenToWorldPoint(temp_pos);

            // ScreenToWorldPoint of the screen's top-left corner gives the world y of the top
            // edge, and the banner sits 20 units below it.
            HorseL.position = new Vector3(0.0f, worldPoint.y-20, -500);

        }

        void Update()
        {
            
          int i = 0;

            switch (state)
            {
                case HORSELAMP_STATE.BANNERIN:
                    Vector3 pos = new Vector3(0, Texthight, 0);
                    back.transform.localPosition = pos;
                    state = HORSELAMP_STATE.TEXTIN;
				
                    break;
                case HORSELAMP_STATE.TEXTIN:

                    for (i = 0; i < TextList.Count; i++)
                    {
                        SysFontText tmpText = (SysFontText)TextList[i];
                        // A clone is off screen once its x is at or below minus its width minus
                        // 300. A clone 200 pixels wide that starts at 300 travels 800 units and
                        // leaves after 8 seconds at 100 per second.
                        if ((tmpText.transform.localPosition.x <= -tmpText.TextWidthPixels - 300))
                        {
                            // Clones already off screen stop moving, except the last one, whose
                            // exit ends the pass; it still moves once more in this frame.
                            if (i == TextList.Count - 1)
                            {
                                state = HORSELAMP_STATE.TEXTOUT;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        pos.x = tmpText.transform.localPosition.x - fspeed * Time.deltaTime;
                        pos.y = Texthight;
                        pos.z = zoffset;
                        tmpText.transform.localPosition = pos;
                        TextList[i] = tmpText;
                    }


                    break;
                case HORSELAMP_STATE.TEXTOUT:

                    horselamp = AbstractNetworkAction.HORSELAMP;
                    // The count is decremented before the test, so a HORSELAMPCONT of 3 gives
                    // three passes: the first from STOP, then replays at 2 and 1, then STOP at 0.
                    // HORSELAMP is read again here, so a changed message shows on the next replay.
                    m_nLoopCount = m_nLoopCount - 1;
                    if (horselamp != string.Empty && m_nLoopCount > 0)
                    {
				
                        state = HORSELAMP_STATE.TEXTIN;
                        pos = new Vector3(300, Texthight, zoffset);
                        text.transform.localPosition = pos;
                        SplitHorseLampText(horselamp);
                    }
                    else
                    {
                        state = HORSELAMP_STATE.STOP;
                    }

                    break;
                case HORSELAMP_STATE.BANNEROUT:
				
                    pos = new Vector3(-800, Texthight, 0);
                    back.transform.localPosition = pos;
                    state = HORSELAMP_STATE.STOP;
                    break;
                case HORSELAMP_STATE.STOP:
                    // STOP reloads the loop count every frame. A pass starts only when HORSENEW is
                    // set, while replays in TEXTOUT don't need the flag.
                    horselamp = AbstractNetworkAction.HORSELAMP;
                    m_nLoopCount = AbstractNetworkAction.HORSELAMPCONT;
                    if (horselamp != string.Empty && m_nLoopCount > 0 && AbstractNetworkAction.HORSENEW)
                    {
                        // Clearing the flag keeps the same message from restarting on the next
                        // trip through STOP.
                        AbstractNetworkAction.HORSENEW = false;
                        state = HORSELAMP_STATE.BANNERIN;
                        pos = new Vector3(300, Texthight, zoffset);
                        text.transform.localPosition = pos;
                        pos = new Vector3(0, Texthight, 0);
                        back.transform.localPosition = pos;
                        SplitHorseLampText(horselamp);
                    }
                    else
                    {
                        pos = new Vector3(-800, Texthight, 0);
                        back.transform.localPosition = pos;
                        // With no new message, the background is parked at x -800 and the clones
                        // are destroyed on every idle frame.
                        for (i = 0; i < TextList.Count; i++)
                        {
                            Destroy(((SysFontText)TextList[i]).gameObject);
                        }
                        TextList.Clear();
                    }
                    break;
            }
        }

        void OnDestroy()
        {

        }
        #endregion Function
}
