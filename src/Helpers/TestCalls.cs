/*
 * Scene component that receives TestComms through Zenject injection and starts its sign-in
 * sequence when Unity calls Start.
 */
using Template.Client;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class TestCalls : MonoBehaviour
    {
        private TestComms testComms;
        
        [Inject]
        public void Construct(TestComms testComms)
        {
            this.testComms = testComms;
        }

        private void Start()
        {
            testComms.Start();
        }
    }
}
