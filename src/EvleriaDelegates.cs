/*
 * Callback signatures for REST replies, as one message or a chart-item list, with a success flag.
 */
namespace SolriLia
{
    public delegate void OnRestApiResponse(EvleriaResponseMsg Response, bool ok);
    public delegate void OnRestApiResponseList(EvleriaListResponseMsg<ChartDataItem> Response, bool ok);
}
