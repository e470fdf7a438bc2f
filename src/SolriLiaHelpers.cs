/*
 * Builds and sends chart-related requests for the plugin. ReqHandler either encodes keys with
 * protobuf and sends them over the shared API's request endpoint, after registering the caller's
 * callback under the same request key, or posts a JSON body to a configured web endpoint for
 * end-of-day data. SubScriptionHndlr registers a feed subscription that delivers TimepriceParams
 * messages. Every method reaches the connection and settings through the static SolriLiatores
 * members, which must already be set.
 */
using System;
using System.Configuration;

using OmsProtos;
using NorenPlugin;


namespace SolriLia
{
    internal static class ReqHandler
    {
        /// <summary>
        /// Symb is split on '|'. Part 0 is sent as the exchange and part 1 as the next key, and
        /// the last part shows in the log as the trading symbol. Returns false on an empty symbol,
        /// fewer than two parts, or any exception.
        /// </summary>
        public static bool SendGetVwapTpHistory(string Symb, OnResponse onResponseFunc, int Interval, bool Ischart = true, bool IsSubscribe = false, string startDate = "")
        {
            try
            {

                if (string.IsNullOrEmpty(Symb)) { return false; }
                byte[] barr, barrinput;
                string[] arrToken = Symb.Split('|');
                if (arrToken.Length < 2)
                    return false;

                // Keys are sent in this order: first part, second part, interval in minutes, then
                // an optional start time.
                KeyFields chartKeyRec = new KeyFields();
                chartKeyRec.Keys.Add(arrToken[0]);
                chartKeyRec.Keys.Add(arrToken[1]);
                chartKeyRec.Keys.Add(Interval.ToString());

                // Start time precedence: an explicit startDate string is sent unchanged. Otherwise
                // the settings window's DateSelected is converted to Unix seconds and sent only if
                // nonzero. Otherwise midnight today in local time is sent.
                if (!string.IsNullOrEmpty(startDate))
                {
                    chartKeyRec.Keys.Add(startDate);
                }
                else if (!string.IsNullOrEmpty(SolriLiatores.winSettings.viewmodel.DateSelected))
                {
                    // Casting a DateTime to DateTimeOffset applies the local offset, so the
                    // selected date is read as local time. An unparsable date throws, and the
                    // method returns false.
                    long unixTime = ((DateTimeOffset)Convert.ToDateTime(SolriLiatores.winSettings.viewmodel.DateSelected)).ToUnixTimeSeconds();
                    if (unixTime != 0)
                        chartKeyRec.Keys.Add(unixTime.ToString());
                }
                else
                {
                    startDate = ((DateTimeOffset)DateTime.Today).ToUnixTimeSeconds().ToString();
                    chartKeyRec.Keys.Add(startDate);
                }
                string strLogMsg = null;
                // A subscribe request sends TRUE as the extra input with an empty log message.
                // Otherwise FALSE is sent, and the log text names chart or Vwap according to
                // Ischart.
                if (IsSubscribe)
                {
                    barrinput = System.Text.Encoding.ASCII.GetBytes("TRUE");
                    strLogMsg = string.Empty;
                }
                else
                {

                    barrinput = System.Text.Encoding.ASCII.GetBytes("FALSE");
                    if (Ischart)
                    {
                        strLogMsg = string.Format("Get Chart Info Exch : {0} , Trading Symbol : {1} ,Interval In Minutes : {2}", arrToken[0], arrToken[arrToken.Length - 1], Interval);
                    }
                    else
                    {
                        strLogMsg = string.Format("Get Vwap Info Exch : {0} , Trading Symbol : {1} ,Interval In Minutes: {2}", arrToken[0], arrToken[arrToken.Length - 1], Interval);
                    }
                }

                barr = NorenChartUtils.ProtoSerialize(chartKeyRec);
                // The callback is registered under the same "whiTPHsty" key and endpoint that the
                // next line sends on, with responses typed as TimepriceParams.
                SolriLiatores.norenApi.NorenApi_RegisterRequest("whiTPHsty", new NorenApiResponse<TimepriceParams>(onResponseFunc), SolriLiatores.norenApi.GetRequestEndPoint());
                SolriLiatores.norenApi.NorenApi_SendRequest(strLogMsg, SolriLiatores.norenApi.GetRequestEndPoint(), "whiTPHsty", barr, barrinput);
                return true;
            }
            catch
            {
                return false;
            }

        }

        public static void SendReqGetScripsInfo(string strExch, string strToken, OnResponse onResponseFunc, string strEchBack = "")
        {

            // A missing exchange or token returns silently, and nothing is registered or sent.
            if (string.IsNullOrEmpty(strExch) || string.IsNullOrEmpty(strToken)) { return; }

            GetScripInfo scripInfoReq = new GetScripInfo();
            scripInfoReq.ExchSeg = strExch;
            scripInfoReq.Token = strToken;

            byte[] barr;

            string strLogMsg = "Get Scrips Info : " + strExch + "|" + strToken;
            barr = NorenChartUtils.ProtoSerialize(scripInfoReq);

            // strEchBack is passed as the request's extra bytes. The default empty string gives an
            // empty array, and null passes null.
            byte[] barrecho = strEchBack != null ? System.Text.Encoding.ASCII.GetBytes(strEchBack) : null;
            // Responses to "smGtInf" are typed as Scripdetails.
            SolriLiatores.norenApi.NorenApi_RegisterRequest("smGtInf", new NorenApiResponse<Scripdetails>(onResponseFunc), SolriLiatores.norenApi.GetRequestEndPoint());
            SolriLiatores.norenApi.NorenApi_SendRequest(strLogMsg, SolriLiatores.norenApi.GetRequestEndPoint(), "smGtInf", barr, barrecho);

        }

        /// <summary>
        /// End-of-day history goes over the web endpoint. sym is "exchange:tradingsymbol", the
        /// trading symbol being the last part of Symb, and to is the current time. from is the
        /// settings EOD date, or startDate when that date converts to 0. With no EOD date
        /// selected, from is left unset.
        /// </summary>
        public static bool SendGetRestTpHistory(string Symb, OnRestApiResponseList onResponseFunc, bool Ischart = true, bool IsSubscribe = false,string startDate="")
        {
            try
            {
                long unixTime = ((DateTimeOffset)DateTime.Now).ToUnixTimeSeconds();
                // A null Symb throws here, and the catch returns false. A symbol without '|' also
                // returns false.
                string[] arrToken = Symb.Split('|');
                if (arrToken.Length < 2)
                    return false;

                ChartApi chartapi = new ChartApi();
                chartapi.sym = arrToken[0] + ":" + arrToken[arrToken.Length - 1];
                if (!string.IsNullOrEmpty(SolriLiatores.winSettings.viewmodel.DateSelectedEOD))
                {
                    long unixTimeCd = ((DateTimeOffset)Convert.ToDateTime(SolriLiatores.winSettings.viewmodel.DateSelectedEOD)).ToUnixTimeSeconds();
                    if (unixTimeCd != 0)
                        chartapi.from = unixTimeCd.ToString();
                    else
                        chartapi.from = startDate;
                }
                chartapi.to = unixTime.ToString();

                string strLogMsg = string.Format("Request sent for Get Chart Info Exch : {0} , Trading Symbol : {1}, Interval : 1 Day", arrToken[0], arrToken[arrToken.Length - 1]);
                // The request is logged before the endpoint is checked, so a log line appears even
                // when nothing is sent.
                SolriLiatores.norenApi.Noren_AddToLog(strLogMsg, "REQUEST");

                // The target comes from the EOD_CHART_ENDPOINT app setting. When that setting is
                // absent or empty, an error is logged and false is returned.
                string strEndpoint = ConfigurationManager.AppSettings["EOD_CHART_ENDPOINT"]?.ToString();
                if (!string.IsNullOrEmpty(strEndpoint))
                {
                    // The callback is wrapped in a NorenApiResponseList over ChartDataResponse and
                    // ChartDataItem, and the body is the JSON form of chartapi.
                    SolriLiatores.rClient.makeRequest(new NorenApiResponseList<ChartDataResponse, ChartDataItem>(onResponseFunc), strEndpoint, chartapi.toJson());
                    return true;
                }
                else
                {
                    SolriLiatores.norenApi.Noren_AddToLog("EOD chart link not available", "Error");
                    return false;
                }

            }
            catch
            {
                return false;
            }

        }
    }

    internal static class SubScriptionHndlr
    {
        public static bool AddTPSubscription(string Exch, string Token, OnElseMessage elseMessage)
        {
            // The subscription parameters are "TP", the exchange and the token, in that order.
            // Updates reach elseMessage as TimepriceParams, and the method returns true once the
            // subscription call returns.
            string[] parameters = new string[3];
            parameters[0] = "TP";
            parameters[1] = Exch;
            parameters[2] = Token;
            SolriLiatores.norenApi.NorenApi_AddSubscription("TP Subscription", SolriLiatores.norenApi.GetFeedEndPoint(), parameters, new NorenApiSubscription<TimepriceParams>(elseMessage));
            return true;
        }

    }


}
