using System.Collections;
using UnityEngine;

public class ObstacleAnimation : MonoBehaviour
{
    public float     animationDelay;

    public bool      useAnimation;           //ставим или не ставим галочку - показывать ли анимацию из unity или двигать position вниз - вверх

    public int       animationCycleCount = 2; //сколько раз надо проиграть анимацию раскачки и затрещания перед полным обрушением - в нашем случае 2 раза
    public float     moveDownSpeed = 0.5f;   //если нет аниматора - отвечает за скорость плавного опускания завала вниз
    public float     nonAnimationYOffset;    // если нет аниматора - на сколько ниже уезжает завал после обрушения

    public Transform[] targets;                       // только квадраты клетки или замки под каждую из клеток квадратов

    private Animation[]   animations;      //массив Animation
    private Animation     curAnim;       // текущий обрабатываемый аниматор

    private int       objectStepId;             // текущий квадрат, который обрабатываем
    private int       cycleStep;              // счетчик цикла пока мы дошли до конца цикла
    private bool      _isBusy;

    private void Awake()
    {
        animations = gameObject.GetComponentsInChildren<Animation>();
    }

    public bool isBusy
    {
        get
        {
            return _isBusy;
        }
    }

    public void DoAnimationStep()
    {
        // On an inactive object no step starts and _isBusy is never set.
        if (gameObject.activeInHierarchy) StartCoroutine(AnimStep());
    }

    public Transform GetCurTransform()
    {
        if (useAnimation)
        {
            if (animations == null) animations = gameObject.GetComponentsInChildren<Animation>();
            if (curAnim == null) curAnim = animations[objectStepId];

            return curAnim.transform;
        }
        else
        {
            return targets[objectStepId];
        }
    }

    /// <summary>
    /// One collapse step; _isBusy stays true until the step finishes, so callers can wait on isBusy
    /// before starting the next.
    /// </summary>
    private IEnumerator AnimStep()
    {
        _isBusy = true;

        if (useAnimation)
        {
            if (curAnim == null) curAnim = animations[objectStepId];

            // With animationCycleCount = 2, the same child animation plays twice before that child
            // is hidden and the next one is used.
            cycleStep++;
            curAnim.Play();

            while (curAnim.isPlaying)
            {
                yield return null;
            }

            if (cycleStep >= animationCycleCount)
            {
                cycleStep = 0;
                objectStepId++;
                curAnim.gameObject.SetActive(false);
                curAnim = null;
            }
        }
        else
        {
            // Throws once every target has been handled; check IsTotallyDestroyed before calling
            // DoAnimationStep.
            Transform curTarget = targets[objectStepId];
            Vector3 startPos = curTarget.position;
            // The shake moves a tenth of the full offset, e.g. offset -2 gives a 0.2 dip before
            // the -2 sink.
            Vector3 shakePos = curTarget.position + Vector3.up * nonAnimationYOffset * 0.1f;
            Vector3 destPos = curTarget.position + Vector3.up * nonAnimationYOffset;

            // All five tweens are queued at once and separated only by delays: four shakes of 0.1
            // each, then a sink of 0.6 starting at 0.4, for 1.0 × moveDownSpeed in total.
            iTween.MoveTo(curTarget.gameObject, iTween.Hash("position", shakePos, "time", moveDownSpeed * 0.1f, "delay", 0));
            iTween.MoveTo(curTarget.gameObject, iTween.Hash("position", startPos, "time", moveDownSpeed * 0.1f, "delay", moveDownSpeed * 0.1f));
            iTween.MoveTo(curTarget.gameObject, iTween.Hash("position", shakePos, "time", moveDownSpeed * 0.1f, "delay", moveDownSpeed * 0.2f));
            iTween.MoveTo(curTarget.gameObject, iTween.Hash("position", startPos, "time", moveDownSpeed * 0.1f, "delay", moveDownSpeed * 0.3f));
            iTween.MoveTo(curTarget.gameObject, iTween.Hash("position", destPos, "time", moveDownSpeed * 0.6f, "delay", moveDownSpeed * 0.4f, "easetype", iTween.EaseType.easeOutSine));

            // The wait matches the full tween length, so objectStepId only advances after the sink
            // has finished.
            yield return new WaitForSeconds(moveDownSpeed);

            objectStepId++;
        }

        //закончили анимацию
        _isBusy = false;
    }

    //завалы разрушены полностью
    public bool IsTotallyDestroyed()
    {
        if (useAnimation)
        {
            return (objectStepId >= animations.Length);
        }
        else
        {
            return (objectStepId >= targets.Length);
        }
    }
}
