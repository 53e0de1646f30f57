/*
 * Calls a static toggle method on an Android Java class through Unity's AndroidJavaClass bridge,
 * and the using block disposes the wrapper as soon as the call returns.
 */
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    public class FacebookTestUtil
    {
        public FacebookTestUtil ()
        {
        }

        public static void ToggleFacebookTestMode() {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.brataren.framework.ads.FacebookUtil"))
            {
                unityPlayer.CallStatic("toogleTestMode");
            }
        }
    }
}
