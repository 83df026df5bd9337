// Part of the PlayFab stand-in's in-memory server (see PlayFabBackend): the client API's calls:
// sign-in and registration, linking, account info, characters, display names, user data and
// virtual currency.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PlayFab.ClientModels;
using Steamworks.StandIn;
using UnityEngine.StandIn;

namespace PlayFab.StandIn
{
    public static partial class PlayFabBackend
    {
        private const int MaxUserDataKeysPerUpdate = 10;

        // --- Sign-in ---

        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest request)
        {
            CheckTitle(null);
            if (string.IsNullOrEmpty(request.CustomId))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "CustomId is required");
            }
            var account = accounts.FirstOrDefault(a => a.CustomId == request.CustomId);
            var created = false;
            if (account == null)
            {
                RequireCreateAccount(request.CreateAccount);
                account = NewAccount();
                account.CustomId = request.CustomId;
                created = true;
            }
            return Login(account, created, request.InfoRequestParameters);
        }

        internal static LoginResult LoginWithSteam(LoginWithSteamRequest request)
        {
            CheckTitle(null);
            var steam = ResolveSteamTicket(request.SteamTicket);
            var account = accounts.FirstOrDefault(a => a.SteamId == steam.SteamId);
            var created = false;
            if (account == null)
            {
                RequireCreateAccount(request.CreateAccount);
                account = NewAccount();
                account.SteamId = steam.SteamId;
                created = true;
            }
            account.SteamName = steam.SteamName ?? account.SteamName;
            return Login(account, created, request.InfoRequestParameters);
        }

        internal static LoginResult LoginWithEmailAddress(LoginWithEmailAddressRequest request)
        {
            CheckTitle(null);
            if (string.IsNullOrEmpty(request.Email) || string.IsNullOrEmpty(request.Password))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Email and Password are required");
            }
            var account = accounts.FirstOrDefault(a => string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase));
            if (account == null || account.PasswordHash != HashPassword(request.Password))
            {
                throw Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid email address or password");
            }
            return Login(account, false, request.InfoRequestParameters);
        }

        internal static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest request)
        {
            CheckTitle(null);
            if (string.IsNullOrEmpty(request.Username) || string.IsNullOrEmpty(request.Password))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Username and Password are required");
            }
            var account = accounts.FirstOrDefault(a => string.Equals(a.Username, request.Username, StringComparison.OrdinalIgnoreCase));
            if (account == null || account.PasswordHash != HashPassword(request.Password))
            {
                throw Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            }
            return Login(account, false, request.InfoRequestParameters);
        }

        /// <summary>The token stands for the user of that OpenID connection; the same token, the same account.</summary>
        internal static LoginResult LoginWithOpenIdConnect(LoginWithOpenIdConnectRequest request)
        {
            CheckTitle(request.TitleId);
            if (string.IsNullOrEmpty(request.ConnectionId) || string.IsNullOrEmpty(request.IdToken))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "ConnectionId and IdToken are required");
            }
            // The IdToken is not verified or parsed as a signed token, as PlayFab does. The raw
            // string is stored and matched as the subject.
            var account = accounts.FirstOrDefault(a => a.OpenIdConnectionId == request.ConnectionId && a.OpenIdSubject == request.IdToken);
            var created = false;
            if (account == null)
            {
                RequireCreateAccount(request.CreateAccount);
                account = NewAccount();
                account.OpenIdConnectionId = request.ConnectionId;
                account.OpenIdSubject = request.IdToken;
                created = true;
            }
            return Login(account, created, request.InfoRequestParameters);
        }

        /// <summary>Makes an account with a user name and/or email and password, and signs it in.</summary>
        internal static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest request)
        {
            CheckTitle(null);
            var hasUsername = !string.IsNullOrEmpty(request.Username);
            var hasEmail = !string.IsNullOrEmpty(request.Email);
            if (request.RequireBothUsernameAndEmail != false ? !(hasUsername && hasEmail) : !(hasUsername || hasEmail))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, request.RequireBothUsernameAndEmail != false
                    ? "Username and Email are both required"
                    : "Username or Email is required");
            }
            if (hasUsername)
            {
                if (!Regex.IsMatch(request.Username, "^[A-Za-z0-9]{3,20}$"))
                {
                    throw Fail(PlayFabErrorCode.InvalidUsername, "Username must be 3 to 20 letters or digits");
                }
                if (accounts.Any(a => string.Equals(a.Username, request.Username, StringComparison.OrdinalIgnoreCase)))
                {
                    throw Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
                }
            }
            if (hasEmail)
            {
                if (!Regex.IsMatch(request.Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                {
                    throw Fail(PlayFabErrorCode.InvalidEmailAddress, "Invalid email address");
                }
                if (accounts.Any(a => string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase)))
                {
                    throw Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
                }
            }
            if (request.Password == null || request.Password.Length < 6 || request.Password.Length > 100)
            {
                throw Fail(PlayFabErrorCode.InvalidPassword, "Password must be 6 to 100 characters");
            }
            if (request.DisplayName != null)
            {
                CheckDisplayName(request.DisplayName, null);
            }

            var account = NewAccount();
            account.Username = hasUsername ? request.Username : null;
            account.Email = hasEmail ? request.Email : null;
            account.PasswordHash = HashPassword(request.Password);
            account.DisplayName = request.DisplayName;
            Login(account, true, null);
            // Returns an empty result, unlike PlayFab, whose RegisterPlayFabUserResult carries the
            // PlayFabId, session ticket, entity token and username. Here the new session reaches
            // the client only through the frame queued inside Login.
            return new RegisterPlayFabUserResult();
        }

        internal static SendAccountRecoveryEmailResult SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request)
        {
            CheckTitle(request.TitleId);
            if (string.IsNullOrEmpty(request.Email))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Email is required");
            }
            var account = accounts.FirstOrDefault(a => string.Equals(a.Email, request.Email, StringComparison.OrdinalIgnoreCase));
            if (account == null)
            {
                throw Fail(PlayFabErrorCode.AccountNotFound, "No account has this email address");
            }
            // No mail is sent or queued. The stub only checks that some account holds the address,
            // whereas PlayFab sends a recovery email to it.
            return new SendAccountRecoveryEmailResult();
        }

        /// <summary>Forgets the client's session on the server too.</summary>
        internal static void ForgetAllCredentialsOfClient()
        {
            lock (sync)
            {
                var context = PlayFabSettings.staticPlayer;
                if (context.ClientSessionTicket != null)
                {
                    sessionsByTicket.Remove(context.ClientSessionTicket);
                }
                if (context.EntityToken != null)
                {
                    sessionsByEntityToken.Remove(context.EntityToken);
                }
                context.ForgetAllCredentials();
            }
        }

        private static void CheckTitle(string requestTitleId)
        {
            var titleId = requestTitleId ?? PlayFabSettings.TitleId;
            if (string.IsNullOrEmpty(titleId) || titleId != TitleId)
            {
                throw Fail(PlayFabErrorCode.InvalidTitleId, $"Invalid title id '{titleId}'");
            }
        }

        private static void RequireCreateAccount(bool? createAccount)
        {
            if (createAccount != true)
            {
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            }
        }

        private static (string SteamId, string SteamName) ResolveSteamTicket(string ticket)
        {
            if (string.IsNullOrEmpty(ticket) || ticket.Length % 2 != 0 || !Regex.IsMatch(ticket, "^[0-9A-Fa-f]+$"))
            {
                throw Fail(PlayFabErrorCode.InvalidSteamTicket, "Steam API AuthenticateUserTicket error: Invalid ticket");
            }
            var steam = SteamTicketResolver != null
                ? SteamTicketResolver(ticket)
                : SteamClientStandIn.AuthenticateTicket(Convert.FromHexString(ticket));
            if (string.IsNullOrEmpty(steam.SteamId))
            {
                throw Fail(PlayFabErrorCode.InvalidSteamTicket, "Steam API AuthenticateUserTicket error: Invalid ticket");
            }
            return steam;
        }

        /// <summary>Opens a session for the account and fills the result as the info parameters ask.</summary>
        private static LoginResult Login(BackendAccount account, bool newlyCreated, GetPlayerCombinedInfoRequestParams info)
        {
            var context = new PlayFabAuthenticationContext
            {
                PlayFabId = account.PlayFabId,
                ClientSessionTicket = $"{account.PlayFabId}-{account.EntityId}-{NewHexId()}",
                EntityToken = NewHexId() + NewHexId() + NewHexId(),
            };
            sessionsByTicket[context.ClientSessionTicket] = account;
            sessionsByEntityToken[context.EntityToken] = account;
            // The client holds the new session once the answer reaches it (this runs just before
            // the result callback), as the SDK keeps the session of the response; until then it
            // holds the one it had. Earlier sessions stay valid on the server.
            EngineLoop.NextFrame(() => PlayFabSettings.staticPlayer.CopyFrom(context));

            // SessionTicket is left unset, so the ticket appears only in AuthenticationContext.
            // The EntityTokenResponse holds only the entity id, with no token string, entity type
            // or expiry, unlike PlayFab's response.
            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                NewlyCreated = newlyCreated,
                AuthenticationContext = context,
                EntityToken = new EntityTokenResponse { Entity = new EntityKey { Id = account.EntityId } },
                InfoResultPayload = info == null ? null : new GetPlayerCombinedInfoResultPayload
                {
                    AccountInfo = info.GetUserAccountInfo ? AccountInfoOf(account) : null,
                    PlayerProfile = info.GetPlayerProfile ? new PlayerProfileModel { DisplayName = account.DisplayName } : null,
                    UserData = info.GetUserData ? UserDataOf(account) : null,
                    UserVirtualCurrency = info.GetUserVirtualCurrency ? new Dictionary<string, int>(account.VirtualCurrency) : null,
                    UserInventory = info.GetUserInventory ? InventoryOf(account) : null,
                },
            };
        }

        // --- Linking ---

        internal static LinkCustomIDResult LinkCustomID(LinkCustomIDRequest request)
        {
            var account = RequireSession();
            if (string.IsNullOrEmpty(request.CustomId))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "CustomId is required");
            }
            var owner = accounts.FirstOrDefault(a => a.CustomId == request.CustomId);
            if (owner != null && owner != account)
            {
                if (request.ForceLink != true)
                {
                    throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another account is already linked to this custom id");
                }
                owner.CustomId = null;
            }
            if (account.CustomId != null && account.CustomId != request.CustomId && request.ForceLink != true)
            {
                throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another custom id");
            }
            account.CustomId = request.CustomId;
            return new LinkCustomIDResult();
        }

        internal static LinkSteamAccountResult LinkSteamAccount(LinkSteamAccountRequest request)
        {
            var account = RequireSession();
            var steam = ResolveSteamTicket(request.SteamTicket);
            // ForceLink is ignored for Steam, so a Steam id held by another account always fails.
            // PlayFab instead moves the link when ForceLink is true.
            var owner = accounts.FirstOrDefault(a => a.SteamId == steam.SteamId);
            if (owner != null && owner != account)
            {
                throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Another account is already linked to this Steam account");
            }
            if (account.SteamId != null && account.SteamId != steam.SteamId)
            {
                throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another Steam account");
            }
            account.SteamId = steam.SteamId;
            account.SteamName = steam.SteamName ?? account.SteamName;
            return new LinkSteamAccountResult();
        }

        // --- Account, characters, display name ---

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest request)
        {
            var account = TargetAccount(RequireSession(), request.PlayFabId);
            return new GetAccountInfoResult { AccountInfo = AccountInfoOf(account) };
        }

        internal static ListUsersCharactersResult GetAllUsersCharacters(ListUsersCharactersRequest request)
        {
            var account = TargetAccount(RequireSession(), request.PlayFabId);
            return new ListUsersCharactersResult
            {
                Characters = account.Characters
                    .Select(c => new CharacterResult { CharacterId = c.CharacterId, CharacterType = c.CharacterType })
                    .ToList(),
            };
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request)
        {
            var account = RequireSession();
            CheckDisplayName(request.DisplayName, account);
            account.DisplayName = request.DisplayName;
            // PlayFab answers with the new DisplayName; this result is empty.
            return new UpdateUserTitleDisplayNameResult();
        }

        private static void CheckDisplayName(string displayName, BackendAccount account)
        {
            if (displayName == null || displayName.Length < 3 || displayName.Length > 25)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "DisplayName must be 3 to 25 characters");
            }
            if (IsDisplayNameTaken(displayName, account))
            {
                throw Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
        }

        /// <summary>The account a request names, or the caller's own when it names none.</summary>
        private static BackendAccount TargetAccount(BackendAccount caller, string playFabId)
        {
            if (string.IsNullOrEmpty(playFabId))
            {
                return caller;
            }
            return accounts.FirstOrDefault(a => a.PlayFabId == playFabId)
                   ?? throw Fail(PlayFabErrorCode.AccountNotFound, $"Account not found: {playFabId}");
        }

        private static UserAccountInfo AccountInfoOf(BackendAccount account)
        {
            // Only the title display name, title entity id and Steam name are filled. PlayFab's
            // UserAccountInfo also carries the PlayFabId, username, creation time and other linked
            // ids.
            return new UserAccountInfo
            {
                TitleInfo = new UserTitleInfo
                {
                    DisplayName = account.DisplayName,
                    TitlePlayerAccount = new EntityKey { Id = account.EntityId },
                },
                SteamInfo = account.SteamId == null ? null : new UserSteamInfo { SteamName = account.SteamName },
            };
        }

        // --- User data ---

        /// <summary>Sets the keys sent (a null value removes its key); at most ten keys a call.</summary>
        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest request)
        {
            var account = RequireSession();
            // The request's KeysToRemove and Permission are ignored, unlike PlayFab; here only
            // null values in Data remove keys.
            var data = request.Data ?? new Dictionary<string, string>();
            if (data.Count > MaxUserDataKeysPerUpdate)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, $"At most {MaxUserDataKeysPerUpdate} keys may be updated in one call");
            }
            if (data.Keys.Any(string.IsNullOrEmpty))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Data keys must not be empty");
            }
            foreach (var pair in data)
            {
                if (pair.Value == null)
                {
                    account.UserData.Remove(pair.Key);
                }
                else
                {
                    account.UserData[pair.Key] = pair.Value;
                }
            }
            return new UpdateUserDataResult();
        }

        internal static GetUserDataResult GetUserData(GetUserDataRequest request)
        {
            // The request is ignored. Keys and PlayFabId neither filter the data nor pick another
            // player as in PlayFab, and the records carry no LastUpdated or Permission.
            return new GetUserDataResult { Data = UserDataOf(RequireSession()) };
        }

        private static Dictionary<string, UserDataRecord> UserDataOf(BackendAccount account)
        {
            return account.UserData.ToDictionary(p => p.Key, p => new UserDataRecord { Value = p.Value });
        }

        private static List<ItemInstance> InventoryOf(BackendAccount account)
        {
            return account.Inventory.Select(i => new ItemInstance
            {
                ItemId = i.ItemId,
                ItemInstanceId = i.ItemInstanceId,
                ItemClass = i.ItemClass,
            }).ToList();
        }

        // --- Virtual currency ---

        internal static ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request)
        {
            var account = RequireSession();
            CheckCurrency(request.VirtualCurrency, request.Amount);
            account.VirtualCurrency.TryGetValue(request.VirtualCurrency, out var balance);
            balance = (int)Math.Min(int.MaxValue, (long)balance + request.Amount);
            account.VirtualCurrency[request.VirtualCurrency] = balance;
            // Only Balance is set; PlayFab's result also holds BalanceChange, PlayFabId and
            // VirtualCurrency.
            return new ModifyUserVirtualCurrencyResult { Balance = balance };
        }

        internal static ModifyUserVirtualCurrencyResult SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request)
        {
            var account = RequireSession();
            CheckCurrency(request.VirtualCurrency, request.Amount);
            account.VirtualCurrency.TryGetValue(request.VirtualCurrency, out var balance);
            if (balance < request.Amount)
            {
                throw Fail(PlayFabErrorCode.InsufficientFunds,
                    $"Insufficient funds: balance {balance} {request.VirtualCurrency}, asked {request.Amount}");
            }
            balance -= request.Amount;
            account.VirtualCurrency[request.VirtualCurrency] = balance;
            return new ModifyUserVirtualCurrencyResult { Balance = balance };
        }

        /// <summary>Currency codes are two upper-case letters or digits; amounts are not negative.</summary>
        private static void CheckCurrency(string code, int amount)
        {
            if (code == null || !Regex.IsMatch(code, "^[A-Z0-9]{2}$"))
            {
                throw Fail(PlayFabErrorCode.InvalidVirtualCurrency, $"Invalid virtual currency '{code}'");
            }
            if (amount < 0)
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Amount must not be negative");
            }
        }
    }
}
