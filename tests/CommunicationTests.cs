namespace Tests
{
    using System;
    using System.Windows.Forms;
    using DRAVEVIO.PCM.Communication;
    using Example;
    using Xunit;

    /// <summary>
    /// Testing the communication with the IED, here the simulated one of the host's communication layer.
    /// </summary>
    public class CommunicationTests
    {
        [Fact]
        public void TestShowsTypeAndRevisionAndEnablesNextForA610()
        {
            Tuple<string, bool> result = TestCommunication("REF 610", "B");
            Assert.Equal(TestWindow.UIText("scanCompleteCommEstablished") + "REF 610 B", result.Item1);
            Assert.True(result.Item2);
        }

        [Fact]
        public void OtherTypesAndFailedReadsLeaveNextDisabled()
        {
            Tuple<string, bool> result = TestCommunication("REF 620", "B");
            Assert.Equal(TestWindow.UIText("scanCompleteCommEstablished") + "REF 620 B", result.Item1);
            Assert.False(result.Item2);
            result = TestCommunication("REF 610", null);
            Assert.Equal(TestWindow.UIText("communicationError"), result.Item1);
            Assert.False(result.Item2);
        }

        /// <summary>
        /// Goes online to the test page of a SPA IED whose type and revision (if any) are given and presses
        /// the test button; returns the result shown and whether Next is enabled.
        /// </summary>
        private static Tuple<string, bool> TestCommunication(string iedType, string revision)
        {
            PCMCommunicationWrapper.SimulatedIedParameters.Clear();
            PCMCommunicationWrapper.SimulatedIedParameters["F"] = iedType;
            if (revision != null)
                PCMCommunicationWrapper.SimulatedIedParameters["000V228"] = revision;
            using (TestWindow window = new TestWindow(Program.CreateIed("SPA", iedType, false, "127.0.0.1")))
            {
                window.Find<RadioButton>("OnlineRadioButton").PerformClick();
                window.NextTo("TestCommunicationPage");
                window.Press("testCommButton");
                return Tuple.Create(window.Find<Label>("TestResultLabel").Text, window.Find<Button>("NextButton").Enabled);
            }
        }
    }
}
