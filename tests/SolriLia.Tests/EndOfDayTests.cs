/*
 * Runs EodChart's REST client against a local EodChartServer over eod_bars.csv and against a port
 * with nothing listening. Request makes the callback-based NorenApiResponseList blocking: the
 * callback completes a TaskCompletionSource with the response and its ok flag, and the test fails
 * if that takes over 20 seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using EodChart;
using Xunit;

namespace SolriLia.Tests
{
    public class EndOfDayTests
    {
        static Tuple<ChartDataResponse, bool> Request(string endpoint, ChartApi chartApi)
        {
            var done = new TaskCompletionSource<Tuple<ChartDataResponse, bool>>();
            var handler = new NorenApiResponseList<ChartDataResponse, ChartDataItem>((response, ok) => done.SetResult(Tuple.Create((ChartDataResponse)response, ok)));
            new RestClient().makeRequest(handler, endpoint, chartApi.toJson());
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)));
            return done.Task.Result;
        }

        [Fact]
        public void RequestGivesTheBarsOfTheRangeNewestFirst()
        {
            var server = new EodChartServer(Path.Combine(AppContext.BaseDirectory, "eod_bars.csv"), 0);
            server.Start();
            try
            {
                var reply = Request("http://127.0.0.1:" + server.Port + "/GetChartData", new ChartApi { sym = "NSE:ALPHA-EQ", from = "1793644200", to = "1793903400" });

                Assert.True(reply.Item2);
                // Both ends of the range are included, newest first: 1793903400 is to, 1793644200
                // is from, and each stamp is 86400 seconds, one day, before the last.
                Assert.Equal(new[] { "1793903400", "1793817000", "1793730600", "1793644200" }, reply.Item1.list.Select(item => item.ssboe));
                Assert.Equal(new[] { "2376.60", "2384.34", "2346.65", "2352.77", "1323451" }, new[] { reply.Item1.list[0].into, reply.Item1.list[0].inth, reply.Item1.list[0].intl, reply.Item1.list[0].intc, reply.Item1.list[0].intv });
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void FailedOrUnreadableRepliesCallBackNotOk()
        {
            // Bound to port 0, the listener takes a free port; stopping it at once leaves that
            // port refusing connections.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var reply = Request("http://127.0.0.1:" + port + "/GetChartData", new ChartApi { sym = "NSE:ALPHA-EQ", to = "1793903400" });

            Assert.False(reply.Item2);
            Assert.Null(reply.Item1);

            bool unreadableOk = true;
            // The flag starts true, so the assert also fails if OnReply does not call back before
            // returning; it ends false only for a not-ok reply with a null response.
            new NorenApiResponseList<ChartDataResponse, ChartDataItem>((response, ok) => unreadableOk = ok || response != null).OnReply("<html>busy</html>");
            Assert.False(unreadableOk);
        }
    }
}
