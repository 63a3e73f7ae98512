/*
 * Shows a scenario speech balloon. Awake caches the label and an optional arrow. open sets the
 * text and places and flips the arrow by side. openForTutorial shows only the speaker child whose
 * name matches the given character.
 */
using UnityEngine;

public class ScenarioBalloon : MonoBehaviour
{
    Transform transform_;
    UILabel label_;
    Transform arrow_;
    UISprite arrowSprite_;

    void Awake()
    {
        transform_ = transform;
        label_ = transform_.Find("Label").GetComponent<UILabel>();
        arrow_ = transform_.Find("arrow");
        if (arrow_ != null)
        {
            arrowSprite_ = arrow_.GetComponent<UISprite>();
        }
    }

    public void open(string text, int fontSize, float posX)
    {
        gameObject.SetActive(true);
        label_.text = text;
        label_.fontSize = fontSize;

        // Uses arrow_ and arrowSprite_, which are set only when an "arrow" child exists. The arrow
        // is moved half its width inward. Example: posX = -100 with width 40 gives x = -80, and
        // flipping depends on the sign of posX and whether the balloon sits above y = 0.
        Vector3 pos = arrow_.localPosition;
        if (posX < 0.0f)
        {
            pos.x = posX + arrowSprite_.width * 0.5f;
            arrowSprite_.flip = transform_.localPosition.y > 0.0f ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
        }
        else
        {
            pos.x = posX - arrowSprite_.width * 0.5f;
            arrowSprite_.flip = transform_.localPosition.y > 0.0f ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
        }
        arrow_.localPosition = pos;
    }

    public void openForTutorial(string text, int fontSize, string character)
    {
        gameObject.SetActive(true);
        label_.text = text;
        label_.fontSize = fontSize;

        Transform speakers = transform_.Find("Speaker");
        // Every speaker is hidden first. A character name with no matching child therefore leaves
        // no speaker shown.
        foreach (Transform child in speakers) 
        {
            child.gameObject.SetActive(false);
        }

        Transform speaker = speakers.Find(character);
        if (speaker != null)
        {
            speaker.gameObject.SetActive(true);
        }
    }
}
