using System;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy
{
	/// <summary>
	/// Forwards Unity's pause and resume message to GDPRClientService.
	/// </summary>
	public class ApplicationPauseNotifier : MonoBehaviour
	{
		public event Action<bool> OnApplicationPauseStatus;

		void OnApplicationPause (bool pauseStatus)
		{
			OnApplicationPauseStatus?.Invoke (pauseStatus);
		}
	}
}
