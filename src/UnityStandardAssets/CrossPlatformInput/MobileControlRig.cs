using UnityEngine;
using UnityEngine.EventSystems;


namespace UnityStandardAssets.CrossPlatformInput
{
		[ExecuteInEditMode]
		public class MobileControlRig : MonoBehaviour
		{

				private void OnEnable()
				{
						CheckEnableControlRig();
				}


				private void Start()
				{
						//we cannot have these in ON ENABLE, since it adds gameobjects (which can't be done OnEnable when the editor starts playing)
						if (FindObjectOfType<EventSystem>() == null)
						{
								var eventSystem = new GameObject("EventSystem");
								eventSystem.AddComponent<EventSystem>();
								eventSystem.AddComponent<StandaloneInputModule>();

						}
				}

				// this is used to show the appropriate control rig for the current platform
				private void CheckEnableControlRig()
				{
			#if !MOBILE_INPUT
						EnableControlRig(false);
			#else
						EnableControlRig(true);
			#endif
				}


				private void EnableControlRig(bool enabled)
				{
						foreach (Transform t in transform)
						{
								t.gameObject.SetActive(enabled);
						}
				}
		}
}
