using UnityEngine;

public class SlashTrail : MonoBehaviour
{
		private Animator anim;


		void Start()
		{
				anim = Convenience.GetPlayerAnimator();
		}
				
		void Update()
		{
				//detach trail from its parent leading it to disappear
				if(( !anim.IsInTransition(0) && anim.GetFloat("chainattackframe") > 0 ) || (!anim.GetCurrentAnimatorStateInfo(0).IsTag("attack") && !anim.GetNextAnimatorStateInfo(0).IsTag("attack")))
				{
						this.transform.parent = null;
				}
		}
}
