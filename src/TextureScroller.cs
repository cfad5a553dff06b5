/*
 * Scrolls this object's material texture offset by scrollSpeed per second.
 */
using UnityEngine;

public class TextureScroller : MonoBehaviour
{
		public Vector2 scrollSpeed;
		
				
		void Start()
		{
		}
		
		void Update()
		{
				this.renderer.material.mainTextureOffset += scrollSpeed * Time.deltaTime;
		}
}
