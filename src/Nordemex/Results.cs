/*
 * Holds the outcome of one round: the completion condition, coins, correct and wrong counts, and a
 * list of durations, with a method that copies another instance's values into this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Template.Helpers;
using Zenject;

namespace Template.Nordemex
{
    [Serializable]
    public class Results
    {
        public CompleteCondition            completeCondition;
        public int                          coins;
        public int                          correct;
        public int                          wrong;
        public List<int>                    durations = new List<int>();

        public Results()
        { }

        [Inject]
        void Construct()
        { }

        public void SendValues(Results results)
        {
            this.completeCondition  = results.completeCondition;
            this.coins              = results.coins;
            this.correct            = results.correct;
            this.wrong              = results.wrong;
            // ToList makes a new list, so later edits to the source's durations do not reach this
            // instance.
            this.durations          = results.durations.ToList();
        }

        public Results RetrieveValues()
        {
            // Returns this same object rather than a copy, so any changes the caller makes show up
            // here.
            return this;
        }
    }
}
