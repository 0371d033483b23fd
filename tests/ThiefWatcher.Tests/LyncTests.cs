/*
 * Runs LyncAlarmChannel against the Lync client model with console output captured. It checks that
 * SendAlarm reaches each semicolon-separated address in the connection string, and that a
 * conversation added later prints nothing.
 */
using System;
using System.IO;
using LyncProtocol;
using Microsoft.Lync.Model;
using Xunit;

namespace ThiefWatcher.Tests
{
    public class LyncTests
    {
        [Fact]
        public void TheAlarmReachesEveryAddressThroughTheClient()
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // The messages are only visible as console output, so stdout is redirected here and
            // restored in finally, even when an assert fails.
            Console.SetOut(output);
            try
            {
                var channel = new LyncAlarmChannel { ConnectionString = "sip:ann@home.org;sip:bob@home.org", MessageText = "Intruder" };
                channel.Initialice();
                channel.SendAlarm();
                Assert.Contains("Lync message to sip:ann@home.org: Intruder", output.ToString());
                Assert.Contains("Lync message to sip:bob@home.org: Intruder", output.ToString());

                // A later conversation, such as a colleague's chat, gets no recipients and no alarm.
                output.GetStringBuilder().Clear();
                LyncClient.GetClient(false).ConversationManager.AddConversation();
                Assert.Equal("", output.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
