using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaRa.Models;

namespace ZallaRa.Services
{
    // The client of the building services API: JSON over HTTP, every answer a ResponseModel. An
    // error status gives IsSuccessful false with the server's message and the status; a call that
    // gets no answer gives IsSuccessful false with status 0. A 401 is returned like any other
    // error: the caller refreshes the token (SharedAuthService.RefreshTokenAsync), which hands the
    // new one to Login.
    //
    // The base URL comes from the setting SELROVIK_API_URL (an environment variable), in which
    // "{code}" stands for the subscription's API code, e.g. "https://host:port/{code}". The
    // methods that are given an API code (HeartBeat, TestLogin, GetIdentityProviders) make it the
    // current one. Login keeps the token it accepted and sends it as a Bearer header from then on.
    //
    // Routes under the base URL (times are UTC, ISO 8601; PUT bodies of the control values are
    // {"Value": n}):
    //   GET    /api/heartbeat
    //   GET    /api/version?app=&platform=&build=
    //   GET    /api/auth/check                                     (Bearer token)
    //   GET    /api/identity-providers?username=
    //   GET    /api/nodes                                          buildings of the organisation
    //   GET    /api/buildings/{b}/rights
    //   GET    /api/nodes/{n}/spaces
    //   GET    /api/nodes/{n}/whats-next
    //   GET    /api/nodes/{n}/bookings/mine
    //   GET    /api/nodes/{n}/bookings/for-others?username=&start=&end=&status=
    //   GET    /api/nodes/{n}/bookings/colleagues?search=&start=&end=  bookings of the people the text finds
    //   GET    /api/nodes/{n}/bookings?start=&end=&status=            every booking under the node
    //   GET    /api/nodes/{n}/bookings/{bookingId}
    //   POST   /api/nodes/{n}/bookings                               {Space_Id, Booking_Name, Booking_Start, Booking_End, Booking_All_Day, Booking_IsPrivate, Booking_Party_Count, Booking_Parties, Booking_Parties_Visitors[, Booking_Owner_Email]}
    //   PUT    /api/nodes/{n}/bookings/{bookingId}                   the same without Space_Id and owner
    //   GET    /api/nodes/{n}/spaces/{s}/bookings?start=&end=
    //   DELETE /api/buildings/{b}/bookings/{bookingId}
    //   GET    /api/buildings/{b}/bookings/{bookingId}/equipment
    //   POST   /api/nodes/{n}/bookings/{bookingId}/equipment         {Equip_Id, Booking_Start, Booking_End}
    //   DELETE /api/nodes/{n}/bookings/{bookingId}/equipment/{equipId}
    //   GET    /api/buildings/{b}/equipment/available?type=&start=&end=
    //   GET    /api/nodes/{n}/equipment                              all equipment of a building
    //   GET    /api/nodes/{n}/equipment/{equipId}
    //   PUT    /api/buildings/{b}/equipment/{equipId}/favourite
    //   DELETE /api/buildings/{b}/equipment/{equipId}/favourite
    //   GET    /api/buildings/{b}/lockers/banks
    //   GET    /api/buildings/{b}/lockers/claimed
    //   GET    /api/buildings/{b}/lockers/banks/{bankId}/lockers
    //   PUT    /api/buildings/{b}/lockers/{lockerId}/claim           the signed-in user claims the locker
    //   DELETE /api/buildings/{b}/lockers/{lockerId}/claim           and releases it
    //   POST   /api/buildings/{b}/lockers/{lockerId}/unlock
    //   GET    /api/buildings/{b}/cost-codes
    //   GET    /api/buildings/{b}/env-zones/{zoneId}
    //   GET    /api/buildings/{b}/kpis
    //   GET    /api/buildings/{b}/kpis/values
    //   GET    /api/buildings/{b}/notifications                    current ones, newest first
    //   GET    /api/buildings/{b}/catering/menu
    //   GET    /api/buildings/{b}/catering/default-tasks?spaceType=
    //   POST   /api/nodes/{n}/spaces/{s}/catering                    catering body with Booking_Id, Booking_Start
    //   PUT    /api/nodes/{n}/tasks/{t}/catering                     catering body
    //   POST   /api/nodes/{n}/spaces/{s}/clear-room                  {Booking_Id}
    //   DELETE /api/nodes/{n}/tasks/{t}
    //   GET    /api/buildings/{b}/tasks/{t}
    //   GET    /api/buildings/{b}/tasks?mine=true                   open and closed; mine: those the user took
    //   GET    /api/buildings/{b}/tasks/categories                  fault categories with their task types
    //   POST   /api/nodes/{n}/spaces/{s}/tasks                      {Task_Category_Name, Task_Type_Name, Task_Description, Equip_Id}
    //   PUT    /api/nodes/{n}/tasks/{t}/owner                       the signed-in user takes the task
    //   DELETE /api/nodes/{n}/tasks/{t}/owner                       and gives it back
    //   PUT    /api/nodes/{n}/tasks/{t}/resolve                     {Resolve_Notes}
    //   GET    /api/buildings/{b}/visitors/{visitorId}
    //   GET    /api/users?search=
    //   GET    /api/nodes/{n}/spaces/{s}/info
    //   GET    /api/nodes/{n}/spaces/{s}/av
    //   PUT    /api/nodes/{n}/spaces/{s}/av/display | av/source | av/volume
    //   GET    /api/nodes/{n}/spaces/{s}/blinds | lighting | temperature
    //   PUT    /api/nodes/{n}/spaces/{s}/blinds | lighting | temperature
    // The catering body: {Catering_Order: {title: quantity}, Catering_Service_Time,
    // Catering_Clearing_Time, Catering_Attendees, Catering_Notes, Task_Cost_Code}. An error
    // answer may carry {"Message": "..."}.
    public static partial class IBSSAPIService
    {
        public const string ApiUrlSetting = "SELROVIK_API_URL";

        private static readonly HttpClient _client = new HttpClient();

        /// <summary>
        /// The API code whose URL the calls go to.
        /// </summary>
        public static string ApiCode { get; set; }

        /// <summary>
        /// The token sent with every call; set by a successful Login.
        /// </summary>
        public static string Token { get; set; }

        /// <summary>
        /// Gets a new token when the API answers that the kept one is no longer accepted; true when it did,
        /// and the call is then made once more with the new one.
        /// </summary>
        public static Func<Task<bool>> RefreshToken { get; set; }

        #region Server and sign-in

        public static Task<ResponseModel> HeartBeat(string apiCode)
        {
            ApiCode = apiCode;
            return SendAsync(HttpMethod.Get, "/api/heartbeat");
        }

        public static Task<ResponseModel> CheckVersion(string appVersion, int platform, int build)
        {
            return SendAsync(HttpMethod.Get, $"/api/version?app={Escape(appVersion)}&platform={platform}&build={build}");
        }

        /// <summary>
        /// True when the API accepts the token for the API code; the token is not kept.
        /// </summary>
        public static async Task<bool> TestLogin(string apiKey, string token)
        {
            ApiCode = apiKey;
            return (await SendAsync<JToken>(HttpMethod.Get, "/api/auth/check", token: token ?? string.Empty)).IsSuccessful;
        }

        /// <summary>
        /// True when the API accepts the token, which is then sent with every later call.
        /// </summary>
        public static async Task<bool> Login(string token)
        {
            var response = await SendAsync<JToken>(HttpMethod.Get, "/api/auth/check", token: token ?? string.Empty);
            if (response.IsSuccessful)
                Token = token;
            return response.IsSuccessful;
        }

        public static Task<ResponseModel<List<IdentityProviderModel>>> GetIdentityProviders(string apiKey, string userName)
        {
            ApiCode = apiKey;
            return SendAsync<List<IdentityProviderModel>>(HttpMethod.Get, $"/api/identity-providers?username={Escape(userName)}");
        }

        public static Task<ResponseModel<AppRightsModel>> GetAppRightsAsync(int buildingId)
        {
            return SendAsync<AppRightsModel>(HttpMethod.Get, $"/api/buildings/{buildingId}/rights");
        }

        #endregion

        #region Buildings and spaces

        public static Task<ResponseModel<List<BuildingModel>>> GetOrganisationTreeAsync()
        {
            return SendAsync<List<BuildingModel>>(HttpMethod.Get, "/api/nodes");
        }

        public static Task<ResponseModel<List<SpaceModel>>> GetAllSpacesAsync(int nodeId)
        {
            return SendAsync<List<SpaceModel>>(HttpMethod.Get, $"/api/nodes/{nodeId}/spaces");
        }

        public static Task<ResponseModel<List<BuildingKPIRefreshModel>>> GetKPIUpdateValuesAsync(int buildingId)
        {
            return SendAsync<List<BuildingKPIRefreshModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/kpis/values");
        }

        public static Task<ResponseModel<List<BuildingKPIModel>>> GetBuildingKPIsAsync(int buildingId)
        {
            return SendAsync<List<BuildingKPIModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/kpis");
        }

        public static Task<ResponseModel<List<NotificationModel>>> GetNotificationsAsync(int buildingId)
        {
            return SendAsync<List<NotificationModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/notifications");
        }

        public static Task<ResponseModel<EnvZoneDataModel>> GetEnvironmentalZoneDataAsync(int buildingId, int zoneId)
        {
            return SendAsync<EnvZoneDataModel>(HttpMethod.Get, $"/api/buildings/{buildingId}/env-zones/{zoneId}");
        }

        public static Task<ResponseModel<List<SpaceInformationModel>>> GetSpaceInfoAsync(int nodeId, string spaceId)
        {
            return SendAsync<List<SpaceInformationModel>>(HttpMethod.Get, SpacePath(nodeId, spaceId, "info"));
        }

        public static Task<ResponseModel<List<PersonModel>>> GetUserSearchAsync(string searchText)
        {
            return SendAsync<List<PersonModel>>(HttpMethod.Get, $"/api/users?search={Escape(searchText)}");
        }

        #endregion

        #region Bookings

        public static Task<ResponseModel<List<BookingModel>>> GetAllWhatsNextItemsAsync(int nodeId)
        {
            return SendAsync<List<BookingModel>>(HttpMethod.Get, $"/api/nodes/{nodeId}/whats-next");
        }

        public static Task<ResponseModel<List<BookingModel>>> GetMyBookingsAsync(int nodeId)
        {
            return SendAsync<List<BookingModel>>(HttpMethod.Get, $"/api/nodes/{nodeId}/bookings/mine");
        }

        /// <summary>
        /// A null status asks for every status.
        /// </summary>
        public static Task<ResponseModel<List<BookingModel>>> GetBookingsMadeForOthersAsync(int nodeId, string username, DateTime startUtc, DateTime endUtc, string status)
        {
            var path = $"/api/nodes/{nodeId}/bookings/for-others?username={Escape(username)}&start={Iso(startUtc)}&end={Iso(endUtc)}";
            if (status != null)
                path += $"&status={Escape(status)}";
            return SendAsync<List<BookingModel>>(HttpMethod.Get, path);
        }

        /// <summary>
        /// Every booking under the node that overlaps start to end; a null status asks for every status.
        /// </summary>
        public static Task<ResponseModel<List<BookingModel>>> GetBookingsAsync(int nodeId, DateTime startUtc, DateTime endUtc, string status)
        {
            var path = $"/api/nodes/{nodeId}/bookings?start={Iso(startUtc)}&end={Iso(endUtc)}";
            if (status != null)
                path += $"&status={Escape(status)}";
            return SendAsync<List<BookingModel>>(HttpMethod.Get, path);
        }

        public static Task<ResponseModel<BookingModel>> GetBookingAsync(int nodeId, string bookingId)
        {
            return SendAsync<BookingModel>(HttpMethod.Get, $"/api/nodes/{nodeId}/bookings/{Escape(bookingId)}");
        }

        /// <summary>
        /// The bookings of a space that overlap start to end.
        /// </summary>
        public static Task<ResponseModel<List<BookingModel>>> GetSpaceBookingsAsync(int nodeId, string spaceId, DateTime startUtc, DateTime endUtc)
        {
            return SendAsync<List<BookingModel>>(HttpMethod.Get, SpacePath(nodeId, spaceId, $"bookings?start={Iso(startUtc)}&end={Iso(endUtc)}"));
        }

        /// <summary>
        /// A null ownerEmail books for the signed-in user.
        /// </summary>
        public static Task<ResponseModel<BookingModel>> CreateBookingAsync(int nodeId, string spaceId, string name, DateTime startUtc, DateTime endUtc, bool allDay, bool isPrivate, int partyCount, string ownerEmail, List<PersonModel> parties = null, List<PersonModel> visitors = null)
        {
            var body = BookingBody(name, startUtc, endUtc, allDay, isPrivate, partyCount, parties, visitors);
            body["Space_Id"] = spaceId;
            if (ownerEmail != null)
                body["Booking_Owner_Email"] = ownerEmail;
            return SendAsync<BookingModel>(HttpMethod.Post, $"/api/nodes/{nodeId}/bookings", body);
        }

        public static Task<ResponseModel<BookingModel>> UpdateBookingAsync(int nodeId, string bookingId, string name, DateTime startUtc, DateTime endUtc, bool allDay, bool isPrivate, int partyCount, List<PersonModel> parties = null, List<PersonModel> visitors = null)
        {
            return SendAsync<BookingModel>(HttpMethod.Put, $"/api/nodes/{nodeId}/bookings/{Escape(bookingId)}", BookingBody(name, startUtc, endUtc, allDay, isPrivate, partyCount, parties, visitors));
        }

        /// <summary>
        /// The bookings, overlapping start to end, of the people whose email or name holds the search text.
        /// </summary>
        public static Task<ResponseModel<List<BookingModel>>> GetColleagueBookingsAsync(int nodeId, string search, DateTime startUtc, DateTime endUtc)
        {
            return SendAsync<List<BookingModel>>(HttpMethod.Get, $"/api/nodes/{nodeId}/bookings/colleagues?search={Escape(search)}&start={Iso(startUtc)}&end={Iso(endUtc)}");
        }

        public static Task<ResponseModel> CancelBookingSpaceAsync(int buildingId, string bookingId)
        {
            return SendAsync(HttpMethod.Delete, $"/api/buildings/{buildingId}/bookings/{Escape(bookingId)}");
        }

        public static Task<ResponseModel<List<BookingPartyModel>>> GetBookedEquipmentAsync(int buildingId, string bookingId)
        {
            return SendAsync<List<BookingPartyModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/bookings/{Escape(bookingId)}/equipment");
        }

        public static Task<ResponseModel> AddBookingEquipment(int nodeId, string bookingId, string equipId, DateTime startUtc, DateTime endUtc)
        {
            return SendAsync(HttpMethod.Post, $"/api/nodes/{nodeId}/bookings/{Escape(bookingId)}/equipment", new { Equip_Id = equipId, Booking_Start = Iso(startUtc), Booking_End = Iso(endUtc) });
        }

        public static Task<ResponseModel> CancelBookingEquipment(int nodeId, string bookingId, string equipId)
        {
            return SendAsync(HttpMethod.Delete, $"/api/nodes/{nodeId}/bookings/{Escape(bookingId)}/equipment/{Escape(equipId)}");
        }

        #endregion

        #region Equipment and lockers

        public static Task<ResponseModel<List<EquipmentModel>>> GetAvailableEquipmentAsync(int buildingId, string equipType, DateTime startUtc, DateTime endUtc)
        {
            return SendAsync<List<EquipmentModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/equipment/available?type={Escape(equipType)}&start={Iso(startUtc)}&end={Iso(endUtc)}");
        }

        public static Task<ResponseModel<List<EquipmentModel>>> GetAllEquipmentAsync(int nodeId)
        {
            return SendAsync<List<EquipmentModel>>(HttpMethod.Get, $"/api/nodes/{nodeId}/equipment");
        }

        public static Task<ResponseModel<EquipmentModel>> GetEquipmentAsync(int nodeId, string equipId)
        {
            return SendAsync<EquipmentModel>(HttpMethod.Get, $"/api/nodes/{nodeId}/equipment/{Escape(equipId)}");
        }

        public static Task<ResponseModel> SetFavouriteEquipment(int buildingId, string equipId)
        {
            return SendAsync(HttpMethod.Put, $"/api/buildings/{buildingId}/equipment/{Escape(equipId)}/favourite");
        }

        public static Task<ResponseModel> RemoveFavouriteEquipment(int buildingId, string equipId)
        {
            return SendAsync(HttpMethod.Delete, $"/api/buildings/{buildingId}/equipment/{Escape(equipId)}/favourite");
        }

        public static Task<ResponseModel<List<LockerBankModel>>> GetLockerBanksAsync(int buildingId)
        {
            return SendAsync<List<LockerBankModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/lockers/banks");
        }

        public static Task<ResponseModel<List<LockerModel>>> GetClaimedLockersAsync(int buildingId)
        {
            return SendAsync<List<LockerModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/lockers/claimed");
        }

        public static Task<ResponseModel<List<LockerModel>>> GetLockersAsync(int buildingId, string lockerBankId)
        {
            return SendAsync<List<LockerModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/lockers/banks/{Escape(lockerBankId)}/lockers");
        }

        public static Task<ResponseModel> ClaimLockerAsync(int buildingId, string lockerId)
        {
            return SendAsync(HttpMethod.Put, $"/api/buildings/{buildingId}/lockers/{Escape(lockerId)}/claim");
        }

        public static Task<ResponseModel> ReleaseLockerAsync(int buildingId, string lockerId)
        {
            return SendAsync(HttpMethod.Delete, $"/api/buildings/{buildingId}/lockers/{Escape(lockerId)}/claim");
        }

        public static Task<ResponseModel> UnlockLockerAsync(int buildingId, string lockerId)
        {
            return SendAsync(HttpMethod.Post, $"/api/buildings/{buildingId}/lockers/{Escape(lockerId)}/unlock");
        }

        #endregion

        #region Catering, tasks and visitors

        public static Task<ResponseModel<List<RoomServiceModel>>> GetSpaceCateringMenuAsync(int buildingId)
        {
            return SendAsync<List<RoomServiceModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/catering/menu");
        }

        public static Task<ResponseModel<List<TaskTypeModel>>> GetSpaceCateringDefaultTasksAsync(int buildingId, string spaceType)
        {
            return SendAsync<List<TaskTypeModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/catering/default-tasks?spaceType={Escape(spaceType)}");
        }

        public static Task<ResponseModel<List<CostCodeModel>>> GetCostCodesAsync(int buildingId)
        {
            return SendAsync<List<CostCodeModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/cost-codes");
        }

        public static Task<ResponseModel> RequestCateringAsync(int nodeId, string spaceId, Dictionary<string, int> order, DateTime bookingStartUtc, string bookingId, DateTime serviceTime, DateTime clearingTime, int attendees, string notes, string costCode)
        {
            var body = CateringBody(order, serviceTime, clearingTime, attendees, notes, costCode);
            body["Booking_Id"] = bookingId;
            body["Booking_Start"] = Iso(bookingStartUtc);
            return SendAsync(HttpMethod.Post, SpacePath(nodeId, spaceId, "catering"), body);
        }

        public static Task<ResponseModel> UpdateCateringAsync(int nodeId, int taskId, Dictionary<string, int> order, DateTime serviceTime, DateTime clearingTime, int attendees, string notes, string costCode)
        {
            return SendAsync(HttpMethod.Put, $"/api/nodes/{nodeId}/tasks/{taskId}/catering", CateringBody(order, serviceTime, clearingTime, attendees, notes, costCode));
        }

        public static Task<ResponseModel> RequestClearRoomAsync(int nodeId, string spaceId, string bookingId)
        {
            return SendAsync(HttpMethod.Post, SpacePath(nodeId, spaceId, "clear-room"), new { Booking_Id = bookingId });
        }

        public static Task<ResponseModel> CancelTaskAsync(int nodeId, int taskId)
        {
            return SendAsync(HttpMethod.Delete, $"/api/nodes/{nodeId}/tasks/{taskId}");
        }

        public static Task<ResponseModel<TaskModel>> GetTaskAsync(int buildingId, int taskId)
        {
            return SendAsync<TaskModel>(HttpMethod.Get, $"/api/buildings/{buildingId}/tasks/{taskId}");
        }

        public static Task<ResponseModel<List<TaskModel>>> GetTasksAsync(int buildingId, bool mine)
        {
            return SendAsync<List<TaskModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/tasks" + (mine ? "?mine=true" : ""));
        }

        public static Task<ResponseModel<List<TaskCategoryModel>>> GetTaskCategoriesAsync(int buildingId)
        {
            return SendAsync<List<TaskCategoryModel>>(HttpMethod.Get, $"/api/buildings/{buildingId}/tasks/categories");
        }

        public static Task<ResponseModel<TaskModel>> CreateTaskAsync(int nodeId, string spaceId, string category, string type, string description, string equipId)
        {
            return SendAsync<TaskModel>(HttpMethod.Post, SpacePath(nodeId, spaceId, "tasks"), new { Task_Category_Name = category, Task_Type_Name = type, Task_Description = description, Equip_Id = equipId });
        }

        public static Task<ResponseModel> AssignTaskAsync(int nodeId, int taskId)
        {
            return SendAsync(HttpMethod.Put, $"/api/nodes/{nodeId}/tasks/{taskId}/owner");
        }

        public static Task<ResponseModel> UnassignTaskAsync(int nodeId, int taskId)
        {
            return SendAsync(HttpMethod.Delete, $"/api/nodes/{nodeId}/tasks/{taskId}/owner");
        }

        public static Task<ResponseModel> ResolveTaskAsync(int nodeId, int taskId, string notes)
        {
            return SendAsync(HttpMethod.Put, $"/api/nodes/{nodeId}/tasks/{taskId}/resolve", new { Resolve_Notes = notes });
        }

        public static Task<ResponseModel<VisitModel>> GetVisitorAsync(int buildingId, string visitorId)
        {
            return SendAsync<VisitModel>(HttpMethod.Get, $"/api/buildings/{buildingId}/visitors/{Escape(visitorId)}");
        }

        #endregion

        #region Room controls

        public static Task<ResponseModel<SpaceAVModel>> GetRoomAVInfoAsync(int nodeId, string spaceId)
        {
            return SendAsync<SpaceAVModel>(HttpMethod.Get, SpacePath(nodeId, spaceId, "av"));
        }

        public static Task<ResponseModel> UpdateAVDispValue(int nodeId, string spaceId, int on)
        {
            return SendAsync(HttpMethod.Put, SpacePath(nodeId, spaceId, "av/display"), new { Value = on });
        }

        public static Task<ResponseModel> UpdateAVSourceValue(int nodeId, string spaceId, int source)
        {
            return SendAsync(HttpMethod.Put, SpacePath(nodeId, spaceId, "av/source"), new { Value = source });
        }

        public static Task<ResponseModel> UpdateAVVolumeValue(int nodeId, string spaceId, float volume)
        {
            return SendAsync(HttpMethod.Put, SpacePath(nodeId, spaceId, "av/volume"), new { Value = volume });
        }

        public static Task<ResponseModel<SpaceBlindsModel>> GetRoomBlindsAsync(int nodeId, string spaceId)
        {
            return SendAsync<SpaceBlindsModel>(HttpMethod.Get, SpacePath(nodeId, spaceId, "blinds"));
        }

        public static Task<ResponseModel> UpdateRoomBlindsValue(int nodeId, string spaceId, float position)
        {
            return SendAsync(HttpMethod.Put, SpacePath(nodeId, spaceId, "blinds"), new { Value = position });
        }

        public static Task<ResponseModel<SpaceLightingModel>> GetRoomLightingAsync(int nodeId, string spaceId)
        {
            return SendAsync<SpaceLightingModel>(HttpMethod.Get, SpacePath(nodeId, spaceId, "lighting"));
        }

        public static Task<ResponseModel> UpdateRoomLightingValue(int nodeId, string spaceId, float level)
        {
            return SendAsync(HttpMethod.Put, SpacePath(nodeId, spaceId, "lighting"), new { Value = level });
        }

        public static Task<ResponseModel<SpaceTemperatureModel>> GetRoomTemperatureAsync(int nodeId, string spaceId)
        {
            return SendAsync<SpaceTemperatureModel>(HttpMethod.Get, SpacePath(nodeId, spaceId, "temperature"));
        }

        public static Task<ResponseModel> UpdateRoomTemperatureValue(int nodeId, string spaceId, float temperature)
        {
            return SendAsync(HttpMethod.Put, SpacePath(nodeId, spaceId, "temperature"), new { Value = temperature });
        }

        #endregion

        #region Helpers

        private static string SpacePath(int nodeId, string spaceId, string resource) => $"/api/nodes/{nodeId}/spaces/{Escape(spaceId)}/{resource}";

        private static string Escape(string value) => Uri.EscapeDataString(value ?? string.Empty);

        /// <summary>
        /// A local time is taken to UTC; an unspecified one is taken as UTC already.
        /// </summary>
        private static string Iso(DateTime dateTime) => (dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

        private static Dictionary<string, object> BookingBody(string name, DateTime startUtc, DateTime endUtc, bool allDay, bool isPrivate, int partyCount, List<PersonModel> parties, List<PersonModel> visitors)
        {
            return new Dictionary<string, object>
            {
                ["Booking_Name"] = name,
                ["Booking_Start"] = Iso(startUtc),
                ["Booking_End"] = Iso(endUtc),
                ["Booking_All_Day"] = allDay ? 1 : 0,
                ["Booking_IsPrivate"] = isPrivate ? 1 : 0,
                ["Booking_Party_Count"] = partyCount,
                ["Booking_Parties"] = parties,
                ["Booking_Parties_Visitors"] = visitors
            };
        }

        private static Dictionary<string, object> CateringBody(Dictionary<string, int> order, DateTime serviceTime, DateTime clearingTime, int attendees, string notes, string costCode)
        {
            return new Dictionary<string, object>
            {
                ["Catering_Order"] = order,
                ["Catering_Service_Time"] = Iso(serviceTime),
                ["Catering_Clearing_Time"] = Iso(clearingTime),
                ["Catering_Attendees"] = attendees,
                ["Catering_Notes"] = notes,
                ["Task_Cost_Code"] = costCode
            };
        }

        private static string GetBaseUrl()
        {
            var template = Environment.GetEnvironmentVariable(ApiUrlSetting);
            if (string.IsNullOrWhiteSpace(template))
                throw new InvalidOperationException($"No API address is set ({ApiUrlSetting}).");
            return template.Replace("{code}", Escape(ApiCode)).TrimEnd('/');
        }

        private static async Task<ResponseModel> SendAsync(HttpMethod method, string path, object body = null)
        {
            return await SendAsync<JToken>(method, path, body);
        }

        /// <summary>
        /// token, when given, is sent instead of the kept one; an empty token sends none.
        /// </summary>
        private static async Task<ResponseModel<T>> SendAsync<T>(HttpMethod method, string path, object body = null, string token = null)
        {
            var result = new ResponseModel<T>();
            try
            {
                using (var request = new HttpRequestMessage(method, GetBaseUrl() + path))
                {
                    var bearer = token ?? Token;
                    if (!string.IsNullOrEmpty(bearer))
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
                    if (body != null)
                        request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

                    using (var response = await _client.SendAsync(request))
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        result.StatusCode = response.StatusCode;
                        if (response.IsSuccessStatusCode)
                        {
                            if (!string.IsNullOrWhiteSpace(content))
                                result.Model = JsonConvert.DeserializeObject<T>(content);
                            result.IsSuccessful = true;
                        }
                        else
                        {
                            result.Message = GetMessage(content) ?? response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result.IsSuccessful = false;
                result.Message = e.Message;
            }
            // The repeat sends the new token itself, so it is made once only.
            if (result.StatusCode == HttpStatusCode.Unauthorized && token == null && RefreshToken != null && await RefreshToken())
                return await SendAsync<T>(method, path, body, Token);
            return result;
        }

        /// <summary>
        /// The "Message" of a JSON error body, or the body's text.
        /// </summary>
        private static string GetMessage(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return null;
            try
            {
                var json = JToken.Parse(content);
                if (json is JObject obj)
                    return (string)(obj.GetValue("Message", StringComparison.OrdinalIgnoreCase) ?? obj.GetValue("title", StringComparison.OrdinalIgnoreCase)) ?? content;
                return json.Type == JTokenType.String ? (string)json : content;
            }
            catch (JsonException)
            {
                return content.Trim();
            }
        }

        #endregion
    }
}
