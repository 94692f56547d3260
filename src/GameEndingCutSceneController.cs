/*
 * Plays the game-ending cinematic after two triggers. Awake records the first clip of each
 * non-empty output track and picks the iPad or mobile timeline. CinematicProcess hides the player
 * characters, shows dancing cinematic copies in their place and starts the director. A per-frame
 * loop then fires each scripted step as elapsed time passes a recorded clip start, ending with
 * typed messages and a call to end the level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine.UI;

public class GameEndingCutSceneController : MonoBehaviour
{
    public TimelineAsset timelineAssetMobile;
    public TimelineAsset timeLineAssetIpad;

    /// <summary>
    /// Clip index n is the first clip of the n-th non-empty track, and its start time drives case n
    /// of the switch in CinematicProcess.
    /// </summary>
    List<TimelineClip> _clips = new List<TimelineClip>();
    public PlayableDirector direct;
    public Animator animFireboy;
    public Animator animWatergirl;
    public Animator animBigMonster_violet;

    public Animator animHappyMonster;
    public ParticleSystem fxWater;
    public ParticleSystem fxBoy;
    public ParticleSystem fxHappyMonsterAppear;
    public ParticleSystem fxHappyMonsterAttack;
    public CameraController cameraController;
    public Text msgEndingGame;

    private float currentTime = 0;
    private int indexClips = 0;
    private int currentTrigger = 0;

    /// <summary>
    /// TrigerCinemactic must be called exactly this many times before the cinematic starts.
    /// </summary>
    private const int numberTrigger = 2;

    private void Awake()
    {
        // Clip timing is read from the mobile asset even when the iPad asset is the one played.
        for (int i = 0; i < timelineAssetMobile.outputTrackCount; i++)
        {
            var trackClips = timelineAssetMobile.GetOutputTrack(i).GetClips();
            if(trackClips.ToList().Count > 0)
                _clips.Add(trackClips.ToList()[0]);
        }

        direct.playableAsset = CameraController.IsIpadScreeen() ? timeLineAssetIpad : timelineAssetMobile;
    }

    public void TrigerCinemactic()
    {
        currentTrigger++;
        // The check is for equality, so a third or later call raises the counter without starting
        // the coroutine again.
        if(currentTrigger == numberTrigger)
        {
            StartCoroutine(CinematicProcess());
        }
    }

    private IEnumerator CinematicProcess()
    {
        // Disabling the event system blocks UI input once the ending begins.
        FindObjectOfType<UnityEngine.EventSystems.EventSystem>().enabled = false;
        yield return new WaitForSeconds(1f);
        GameManagement.instance.DisappearController();
        var _fireObj = GameObject.FindGameObjectWithTag("FireBoy");
        var _waterObj = GameObject.FindGameObjectWithTag("WaterGirl");
        _fireObj.SetActive(false);
        _waterObj.SetActive(false);

        animFireboy.transform.parent.gameObject.SetActive(true);
        animWatergirl.transform.parent.gameObject.SetActive(true);

        // The deactivated characters' transforms can still be read, so the copies appear exactly
        // where the players stopped.
        animFireboy.transform.parent.position = _fireObj.transform.position;
        animWatergirl.transform.parent.position = _waterObj.transform.position;

        animFireboy.Play("Dance");
        animWatergirl.Play("Dance");

        direct.Play();
        // The loop has no exit and advances at most one clip per frame; once every clip is
        // handled, it only keeps adding to currentTime.
        while (true)
        {
            currentTime += Time.deltaTime;
            if(indexClips < _clips.Count && currentTime > _clips[indexClips].start)
            {
                // Indices without a case, such as 1 and 3, still advance indexClips but do
                // nothing. For example, if clip 2 starts at 4 s, the cry and shake fire on the
                // first frame where currentTime passes 4.
                switch (indexClips)
                {
                    case 0:
                        //Monster wake up
                        animFireboy.Play("Idle");
                        animWatergirl.Play("Idle");
                        animBigMonster_violet.Play("WakeUp");
                        break;
                    case 2:
                        animFireboy.Play("Cry");
                        animWatergirl.Play("Cry");
                        cameraController.CameraShake();
                        StartCoroutine(Awakening());
                        break;
                    case 4:
                        fxWater.gameObject.SetActive(false);
                        fxBoy.gameObject.SetActive(false);
                        animFireboy.Play("Idle");
                        animWatergirl.Play("Idle");
                        // Invoke finds the method by its name string, so renaming HappyMonsterPlay
                        // or HappyMonsterAttacK means updating these strings too.
                        Invoke("HappyMonsterPlay", 3.2f);
                        break;
                    case 5:
                        animHappyMonster.Play("WakeUp");
                        Invoke("HappyMonsterAttacK", 3);
                        break;
                    case 6:
                        animHappyMonster.Play("Happy");
                        StartCoroutine(CharacterMoveToHeart());
                        break;
                    case 7:
                        fxHappyMonsterAttack.Stop();
                        animHappyMonster.Play("Flying");
                        StartCoroutine(HappyEndingTextProcess());
                        break;
                }
                indexClips++;
            }
            yield return null;
        }
    }
    private void CameraShake()
    {
        cameraController.CameraShake();
    }
    IEnumerator Awakening()
    {
        yield return new WaitForSeconds(1.8f);
        fxWater.Play();
        fxBoy.Play();
    }

    private void HappyMonsterPlay()
    {
        animHappyMonster.Play("Fly");
        fxHappyMonsterAppear.Play();
    }

    private void HappyMonsterAttacK()
    {
        animHappyMonster.Play("AwakenPower");
        fxHappyMonsterAttack.Play();
    }

    IEnumerator CharacterMoveToHeart()
    {
        yield return new WaitForSeconds(2.5f);
        animFireboy.Play("Walk");
        animWatergirl.Play("Walk");
        yield return new WaitForSeconds(1f);
        animFireboy.Play("Dance");
        animWatergirl.Play("Dance");
    }

    IEnumerator HappyEndingTextProcess()
    {
        // EndGameLevel runs 14 s, plus both typing times, plus 8 s after clip 7 starts.
        yield return new WaitForSeconds(14);
        yield return StartCoroutine(TextRun("Thanks for playing !!!"));
        yield return new WaitForSeconds(4);
        yield return StartCoroutine(TextRun("New version will coming ,soon !!!"));
        yield return new WaitForSeconds(4);
        GameManagement.instance.EndGameLevel();
    }

    IEnumerator TextRun(string text_str)
    {
        // The first character appears once unscaled time passes 0.1 s. Subtracting only 0.03
        // leaves about 0.07 behind, so each later character takes roughly 0.03 s more. The
        // 22-character thank-you line finishes in about 0.1 + 21 × 0.03 ≈ 0.73 s, whatever the
        // time scale.
        int count = 0;
        float timecount = 0;
        while (count < text_str.Length)
        {
            timecount += Time.unscaledDeltaTime;
            if (timecount > 0.1f)
            {
                timecount -= 0.03f;
                count++;
                msgEndingGame.text = text_str.Substring(0, count);
            }
            yield return null;
        }
    }
}
