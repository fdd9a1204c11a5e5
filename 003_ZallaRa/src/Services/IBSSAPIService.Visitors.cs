using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ZallaRa.Models;

namespace ZallaRa.Services
{
    // The visitors' calls of the API client. Routes under the base URL:
    //   GET    /api/buildings/{b}/visitors?active=true|false     the user's visitors: active, or cancelled and denied
    //   POST   /api/buildings/{b}/visitors                       register a visit (VisitModel body, no Visit_Id)
    //   PUT    /api/buildings/{b}/visitors/{visitorId}           amend a visit (VisitModel body)
    //   PUT    /api/buildings/{b}/visitors/{visitorId}/approve | deny | cancel | check-in | check-out
    public static partial class IBSSAPIService
    {
        public static Task<ResponseModel<List<VisitModel>>> GetVisitorsAsync(int buildingId, bool active)
        {
            return SendAsync<List<VisitModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/visitors?active={(active ? "true" : "false")}");
        }

        public static Task<ResponseModel<VisitModel>> RegisterVisitorAsync(int buildingId, VisitModel visit)
        {
            return SendAsync<VisitModel>(HttpMethod.Post, $"/api/buildings/{buildingId}/visitors", visit);
        }

        public static Task<ResponseModel<VisitModel>> UpdateVisitorAsync(int buildingId, VisitModel visit)
        {
            return SendAsync<VisitModel>(HttpMethod.Put, $"/api/buildings/{buildingId}/visitors/{Escape(visit.Visit_Id)}", visit);
        }

        public static Task<ResponseModel> ApproveVisitorAsync(int buildingId, string visitorId) => VisitAction(buildingId, visitorId, "approve");

        public static Task<ResponseModel> DenyVisitorAsync(int buildingId, string visitorId) => VisitAction(buildingId, visitorId, "deny");

        public static Task<ResponseModel> CancelVisitorAsync(int buildingId, string visitorId) => VisitAction(buildingId, visitorId, "cancel");

        public static Task<ResponseModel> CheckInVisitorAsync(int buildingId, string visitorId) => VisitAction(buildingId, visitorId, "check-in");

        public static Task<ResponseModel> CheckOutVisitorAsync(int buildingId, string visitorId) => VisitAction(buildingId, visitorId, "check-out");

        private static Task<ResponseModel> VisitAction(int buildingId, string visitorId, string action)
        {
            return SendAsync(HttpMethod.Put, $"/api/buildings/{buildingId}/visitors/{Escape(visitorId)}/{action}");
        }
    }
}
