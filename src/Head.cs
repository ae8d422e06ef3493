/*
 * Builds a rope-like tail of physics segments hanging from this rigidbody, draws it as a smoothed
 * line, and reads how the segments touch the level. Start spawns the segments and joins each one
 * to the one before it. Every FixedUpdate then runs Reactions, GenerateViewTail and Stabilization,
 * in that order. Reactions turns the trigger and collision state stored on each Tail into Clamp
 * pierce counts, Knob degrees and Medusa damage. The other two methods share the keyframe buffers
 * to fit curves through the segment positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Head : MonoBehaviour
{
    /// <summary>
    /// Prefab cloned TailCount times in Start; the Rigidbody2D on each clone is configured there.
    /// </summary>
    public Tail TailTemplate;
    /// <summary>
    /// Rest gap between segments. Joints let a gap shrink below this but not stretch past it, and
    /// Stabilization allows 0.008 over it.
    /// </summary>
    public float TailDistance = 0.15f;
    public int TailCount = 150;

    Rigidbody2D _bodyHead;
    LineRenderer _lineRenderer;
    List<Tail> _tails;
    /// <summary>
    /// Keyframe buffers of TailCount entries. GenerateViewTail fills them with normalized times,
    /// then Stabilization overwrites them with arc-length times.
    /// </summary>
    Keyframe[] _tailFramesX;
    Keyframe[] _tailFramesY;
    /// <summary>
    /// Line renderer points, two per segment, so 150 segments give 300 points.
    /// </summary>
    Vector3[] _curveTail;
    Gradient defaultLineGradient;
    Gradient damageLineGradient;

    int ik;

    #region Mono

    private void Start()
    {
        _bodyHead = GetComponent<Rigidbody2D>();
        _lineRenderer = GetComponent<LineRenderer>();
        _tails = new List<Tail>();
        defaultLineGradient = _lineRenderer.colorGradient;
        damageLineGradient = new Gradient()
        {
            colorKeys = new GradientColorKey[]
            {
                new GradientColorKey(Color.red, 0),
                new GradientColorKey(Color.red, 1)
            },
            alphaKeys = _lineRenderer.colorGradient.alphaKeys,
            mode = GradientMode.Blend,
        };

        var upObject = _bodyHead.gameObject;
        var instantiatePosition = _bodyHead.transform.position;
        // Each segment spawns TailDistance/2 below the previous one, so with maxDistanceOnly
        // joints the rope starts slack rather than stretched.
        for (int i = 0; i < TailCount; i++)
        {
            var tail = Instantiate(TailTemplate, instantiatePosition, Quaternion.identity);
            _tails.Add(tail);

            var rb = tail.GetComponent<Rigidbody2D>();

            // The first segment, pinned to the head, gets Discrete collision detection; the others
            // keep the prefab's mode.
            if (i == 0)
            {
                rb.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            }

            var distanceJoint = tail.gameObject.AddComponent<DistanceJoint2D>();
            // Segment 0 gets distance 0, which pins it to the head; every later segment is held
            // within TailDistance of its predecessor.
            distanceJoint.distance = i != 0 ? TailDistance : 0;
            distanceJoint.autoConfigureDistance = false;
            distanceJoint.maxDistanceOnly = true;
            distanceJoint.connectedBody = upObject.GetComponent<Rigidbody2D>();

            // The next segment joins to this one, so the chain runs head, 0, 1, 2 and onward.
            upObject = tail.gameObject;
            instantiatePosition.y -= TailDistance / 2;
        }

        _tailFramesX = new Keyframe[TailCount];
        _tailFramesY = new Keyframe[TailCount];
        _curveTail = new Vector3[TailCount * 2];
    }

    private void FixedUpdate()
    {
        // The line is drawn from positions before Stabilization moves the segments.
        Reactions();
        GenerateViewTail();
        Stabilization();
    }

    #endregion
    #region Reactions

    void Reactions()
    {
        #region Clear

        {
            // Clamp and Knob values are rebuilt from scratch each step, so they reflect only the
            // current contacts.
            var arr = GameObject.FindGameObjectsWithTag("Clamp");
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i].GetComponent<Clamp>().PierceCount = 0;
            }
        }
        {
            var arr = GameObject.FindGameObjectsWithTag("Knob");
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i].GetComponent<Knob>().Degrees = 0;
            }
        }

        #endregion

        Clamp lastClamp = null;
        bool isUp = false;
        GameObject lastCollisionObject = null;
        Vector2 lastVectorBetweenTails = Vector2.one;
        var sumAngleAll = 0f;

        // Starts at 1 because segment i-1 is read when a clamp is first entered.
        for (int i = 1; i < _tails.Count; i++)
        {
            var currentTail = _tails[i];

            if (currentTail.TriggerCollider)
            {
                var currentClamp = currentTail.TriggerCollider.GetComponent<Clamp>();

                // On entering a new clamp's trigger, records the side of its local x axis where
                // the previous segment lay; isUp is true for negative local y.
                if (lastClamp != currentClamp)
                {
                    isUp = currentClamp.transform.InverseTransformPoint(_tails[i - 1].transform.position).y < 0;
                }

                lastClamp = currentClamp;
            }
            else
            {
                // For the first segment past the clamp, a side change means the rope crossed
                // through it. Passing from negative to non-negative local y adds 1, and the
                // opposite direction subtracts 1.
                if (lastClamp)
                {
                    var relative = lastClamp.transform.InverseTransformPoint(currentTail.transform.position);

                    var upCurr = relative.y < 0;
                    if (isUp != upCurr)
                    {
                        lastClamp.PierceCount += upCurr ? -1 : +1;
                    }
                }
                lastClamp = null;
            }

            if (currentTail.CollisionBody)
            {
                var currentTailPos = currentTail.GetComponent<Rigidbody2D>().position;
                var vectorBetweenTails = currentTail.CollisionBody.position - currentTailPos;

                // A new body starts a fresh run, and consecutive segments touching the same body
                // add up the angles between their vectors to its position.
                if (lastCollisionObject != currentTail.CollisionBody.gameObject)
                {
                    sumAngleAll = 0;
                    lastVectorBetweenTails = vectorBetweenTails;
                    lastCollisionObject = currentTail.CollisionBody.gameObject;
                }
                else
                {
                    // Angles are unsigned, so for example turns of 30° and then 40° over three
                    // touching segments give 70°. The knob keeps the largest run seen this step.
                    sumAngleAll += Vector2.Angle(vectorBetweenTails, lastVectorBetweenTails);
                    lastVectorBetweenTails = vectorBetweenTails;

                    var knob = lastCollisionObject.GetComponent<Knob>();
                    if (knob)
                    {
                        knob.Degrees = Mathf.Max(knob.Degrees, sumAngleAll);
                    }
                }

            }
            else
            {
                sumAngleAll = 0;
                lastCollisionObject = null;
            }
        }
        // The last 20 segments never damage a Medusa; with 150 segments, only indices 0 to 129 are
        // checked.
        for (int i = 0; i < _tails.Count - 20; i++)
        {
            var currentTail = _tails[i];

            if (currentTail.TriggerCollider)
            {
                var medusa = currentTail.TriggerCollider.GetComponent<Medusa>();
                if (medusa)
                {
                    medusa.Damage();
                }
            }
        }
    }

    public void DamageEffect()
    {
        StartCoroutine(DamageEffectAction());
    }
    /// <summary>
    /// Shows red for 0.2 s, then restores the gradient captured in Start; overlapping calls each
    /// restore it after their own delay.
    /// </summary>
    IEnumerator DamageEffectAction()
    {
        _lineRenderer.colorGradient = damageLineGradient;

        yield return new WaitForSeconds(0.2f);

        _lineRenderer.colorGradient = defaultLineGradient;
    }

    #endregion

    #region Generate

    void GenerateViewTail()
    {
        int count = _tails.Count;
        for (int i = 0; i < _tails.Count; i++)
        {
            // Keys are spaced evenly by index, from 0 to (count-1)/count, regardless of the actual
            // spacing between segments.
            float iPercent = (float)i / count;

            var pos = _tails[i].transform.position;
            _tailFramesX[i].time = iPercent;
            _tailFramesX[i].value = pos.x;

            _tailFramesY[i].time = iPercent;
            _tailFramesY[i].value = pos.y;
        }

        var curveX = new AnimationCurve(_tailFramesX);
        var curveY = new AnimationCurve(_tailFramesY);

        // Smooths the tangents at every key so the drawn line bends without corners at the
        // segments.
        for (int i = 0; i < count; i++)
        {
            curveX.SmoothTangents(i, 0);
            curveY.SmoothTangents(i, 0);
        }

        for (int i = 0; i < _curveTail.Length; i++)
        {
            // Samples stop at (2N-1)/(2N), just short of 1 and past the last key at (N-1)/N.
            var time = (float)i / _curveTail.Length;
            _curveTail[i].x = curveX.Evaluate(time);
            _curveTail[i].y = curveY.Evaluate(time);
        }

        _lineRenderer.positionCount = _curveTail.Length;
        _lineRenderer.SetPositions(_curveTail);
    }
    void Stabilization()
    {
        // Key times are the cumulative distance along the chain, so the curves map arc length to
        // position.
        var lastPos = _tails[0].transform.position;
        var sumDistance = 0f;
        for (int i = 0; i < _tails.Count; i++)
        {
            var pos = _tails[i].transform.position;
            sumDistance += Vector2.Distance(lastPos, pos);

            _tailFramesX[i].time = sumDistance;
            _tailFramesX[i].value = pos.x;

            _tailFramesY[i].time = sumDistance;
            _tailFramesY[i].value = pos.y;

            lastPos = pos;
        }

        var curveX = new AnimationCurve(_tailFramesX);
        var curveY = new AnimationCurve(_tailFramesY);

        for (int i = 0; i < _tails.Count; i++)
        {
            curveX.SmoothTangents(i, 0);
            curveY.SmoothTangents(i, 0);
        }

        var sum = 0f;
        // Walks down the chain and places each segment on the fitted curve at the arc length
        // reached so far, counting each gap as at most TailDistance + 0.008. For example, with
        // TailDistance 0.15 a 0.2 gap advances sum by 0.158, which pulls that segment back along
        // the path. The previous segment was already moved in the pass before, so corrections
        // carry down the chain.
        for (int i = 1; i < _tails.Count; i++)
        {
            var currentTail = _tails[i - 1].GetComponent<Rigidbody2D>();
            var nextTail = _tails[i].GetComponent<Rigidbody2D>();
            var dist = Vector2.Distance(currentTail.position, nextTail.position);
            sum += Mathf.Min(dist, TailDistance + 0.008f);

            nextTail.position = new Vector2(curveX.Evaluate(sum), curveY.Evaluate(sum));
        }
    }


    #endregion
}
