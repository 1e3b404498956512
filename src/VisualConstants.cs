/*
 * Holds the main rendering path constant, set to deferred lighting.
 */
using UnityEngine;

namespace Planetbase
{
	public static class VisualConstants
	{
		public const RenderingPath MainRenderingPath = RenderingPath.DeferredLighting;
	}
}
