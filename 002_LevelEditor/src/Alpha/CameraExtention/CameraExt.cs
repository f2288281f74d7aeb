/*
 * Extension methods that size or zoom a Unity camera or a tk2dCamera from a world extent, and
 * animate a zoom. The tk2dCamera variants write to the InheritConfig camera when one is set, so a
 * camera that takes its settings from another changes that source. ZoomCameraToPosition tweens a
 * transform and the zoom factor at the same time, and only the zoom tween reports completion.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;

namespace Alpha.CameraExtention
{
	public static class CameraExt
	{
		public static void FitOrthgraphicSizeToWorld(this Camera cam, Vector2 worldSize) {
			if (worldSize.x > worldSize.y) {
			}
			else {
				// Orthographic size is half the visible height, so a world 10 units tall gives
				// size 5.
				cam.orthographicSize = worldSize.y * 0.5f;
			}
		}

		public static void ChangeZoomFactorWithWorld(this tk2dCamera tk2dCam, Vector2 worldSize)
		{
			tk2dCamera tk2dcam = tk2dCam.InheritConfig == null ? tk2dCam : tk2dCam.InheritConfig;

			if (worldSize.x > worldSize.y) {
			}
			else {
				tk2dcam.ZoomFactor = worldSize.y * 0.4f;
			}
		}

		public static void FitOrthgraphicSizeToWorld(this tk2dCamera tk2dCam, Vector2 worldSize) {
			FitOrthgraphicSizeToWorld(tk2dCam, worldSize, Vector2.zero);
		}

		public static void FitOrthgraphicSizeToWorld(this tk2dCamera tk2dCam, Vector2 worldSize, Vector2 offset) {
			tk2dCamera tk2dcam = tk2dCam.InheritConfig == null ? tk2dCam : tk2dCam.InheritConfig;

			if (worldSize.x > worldSize.y) {
			}
			else {
				tk2dcam.SettingsRoot.CameraSettings.orthographicSize = worldSize.y;
			}
		}

		public static void ZoomCameraToPosition(this tk2dCamera tk2dCam, Transform target, Vector3 zoomPos, float targetFactor, System.Action callback = null) {
			// Finishing any tween already running on the camera first keeps two zooms from
			// fighting over ZoomFactor.
			HOTween.Complete (tk2dCam);
			HOTween.To (target, AnimationTime.CAMERA_ZOOM_TIME, new TweenParms().Prop ("localPosition", zoomPos));
			HOTween.To (tk2dCam, AnimationTime.CAMERA_ZOOM_TIME, new TweenParms ().Prop ("ZoomFactor", targetFactor)
				.OnComplete (() => {
					if (callback != null) {
						callback ();
					}
				}));
		}
	}
}
