/*
 * Plays a Spine animation on the "snakeHead" child at random intervals. If the child has a
 * SkeletonAnimation, the first play runs after one second. Each play runs "move" one to three
 * times, then loops "still", and reschedules itself four to six seconds later.
 */
using UnityEngine;

public class QuestObject2 : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation spine;

    void Start()
    {
        Transform snakeHead = transform.FindChild("snakeHead"); 
        if (snakeHead)
        {
            spine = snakeHead.GetComponent<Spine.Unity.SkeletonAnimation>();
        }

        if (spine)
        {
            Invoke("ShowSnakeTongue", 1f);
        }
    }

    void ShowSnakeTongue()
    {
        // Cancelling first ensures no second pending call remains when the next one is scheduled.
        CancelInvoke("ShowSnakeTongue");
        if (spine)
        {
            if (spine.state != null)
            {
                spine.state.SetAnimation(0, "move", false);

                // Integer Range(0,100) yields 0 to 99, so this is 51 of 100 values; the nested
                // test passes with 21 of 100, giving three moves about 11% of the time.
                if (Random.Range(0, 100) <= 50)
                {
                    spine.state.AddAnimation(0, "move", false, 0);
                    if (Random.Range(0, 100) <= 20)
                    {
                        spine.state.AddAnimation(0, "move", false, 0);
                    }
                }

                spine.state.AddAnimation(0, "still", true, 0);
            }
        }


        Invoke("ShowSnakeTongue", Random.Range(4f, 6f));
    }
}
