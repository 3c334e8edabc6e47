/*
 * Serializable tween data: a named set of steps, each with a description, a duration and numeric
 * parameters. The copy constructor makes a new step list that shares the same TweenStep objects,
 * and a null source leaves an empty, unnamed set.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Template.Helpers
{
    [Serializable]
    public class TweenSet
    {
        public string description;
        public List<TweenStep> steps = new List<TweenStep>();
        public TweenSet() { }
        public TweenSet(TweenSet tweenSet)
        {
            if (tweenSet != null)
            {
                description = tweenSet.description;
                steps = tweenSet.steps.ToList();
            }
        }
        public TweenSet(string description, List<TweenStep> steps)
        {
            this.description = description;
            this.steps = steps.ToList();
        }
    }
    [Serializable]
    public class TweenStep
    {
        public string description;
        public float duration;
        /// <summary>
        /// Stored by reference, not copied, by the constructor.
        /// </summary>
        public float[] parameters;
        public TweenStep() { }
        public TweenStep(string description, float duration, float[] parameters)
        {
            this.description = description;
            this.duration = duration;
            this.parameters = parameters;
        }
    }
}
