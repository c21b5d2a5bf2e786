/*
 * Places a text label over a destroyed special block and picks its word and outline colour from
 * the block's skill. Mission blocks override the skill choice with a white outline and orange-red
 * text, and skills not listed leave the label's text and colours unchanged.
 */
using UnityEngine;

public class SpecialBlockDestroyEffect : MonoBehaviour
{
	public UILabel label;
	
	public void Show (IBlock block) {
		string content = null;
		Color bgColor = Color.red;
		Color txtColor = Color.yellow;
		
		switch(block.Skill){
		case BlockSkillType.BonusCoin:
		case BlockSkillType.CreateBonusCoinBlock:
			content = "CON";
			bgColor = new Color(195/255f, 44/255f, 60/255f);
			break;
			
		case BlockSkillType.BonusHeart:
			content = "HEART";
			bgColor = new Color(54/255f, 54/255f, 54/255f);
			break;
			
		case BlockSkillType.BonusScore:
		case BlockSkillType.CreateBonusScoreBlock:
			content = "SCORE";
			bgColor = new Color(29/255f, 78/255f, 219/255f);
			break;
			
		case BlockSkillType.TimeExpand:
		case BlockSkillType.CreateTimeExpandBlock:
			content = "TIME";
			bgColor = new Color(21/255f, 94/255f, 31/255f);
			break;
		}
		
		// Checked after the switch, so a mission block shows MISSION whatever its skill.
		if (block is Block_Mission) {
			content = "MISSION";
			bgColor = Color.white;
			txtColor = new Color(246/255f, 70/255f, 35/255f);
		}
		
		if (!string.IsNullOrEmpty(content)) {
			label.text = content;
			label.effectColor = bgColor;
			label.color = txtColor;
		}
		
		transform.position = block.Position;
		
		gameObject.SetActive(true);
	}
	
	public void OnCompleteAlphaAnimation () {
		Destroy(gameObject);
	}
}
