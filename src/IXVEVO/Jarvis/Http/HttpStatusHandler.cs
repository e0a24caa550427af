/*
 * Wraps an integer HTTP status, an optional address and a success flag in an event-args object,
 * then routes it by status to a named event. HttpStatusHandler.HandleHttpStatus reads
 * HttpErrorStatus from the args and raises the single event that matches it, passing the same args
 * instance on unchanged. Listed codes count as handled, while anything else raises Default and
 * reports unhandled so the caller can deal with it. The handler keeps no state of its own beyond
 * its event subscriptions, so one instance can serve any number of responses.
 */
using System;



namespace IXVEVO.Jarvis.Http
{
	/// <summary>
	/// Carries an HTTP status code, optional address and success flag; any integer is cast to the
	/// enum without a range check.
	/// </summary>
	public class HttpStatusArgs : EventArgs
	{
		/// <summary>
		/// Written only in the constructor and read only through getters, so an args object does
		/// not change after it is built.
		/// </summary>
		Uri _uri;
		HttpErrorStatus _httpErrorStatus;
		bool _success;

		// 0, false is optional
		public HttpStatusArgs(int httpErrorCode, Uri uri = null, bool bSuccess = false)
		{
			_uri = uri;
			// This stored value decides which event HandleHttpStatus raises later; a code that
			// matches none of its cases ends up in Default.
			_httpErrorStatus = (HttpErrorStatus)httpErrorCode;
			// Stored exactly as given and not derived from the code, so the flag and the status
			// can disagree and are read separately.
			_success = bSuccess;
		}

		public bool IsSuccess
        {
            get { return _success; }
        }
        public Uri Uri
        {
            get { return _uri; }
        }

        public HttpErrorStatus HttpErrorStatus
        {
            get { return _httpErrorStatus; }
        }

        /// <summary>
        /// Returns the code passed in, even when it matches no named status.
        /// </summary>
        public int Code
        {
            get { return (int)_httpErrorStatus; }
        }

    }

	/// <summary>
	/// Turns an HTTP status into one named event per code; subscribers pick only the codes they
	/// care about.
	/// </summary>
	public class HttpStatusHandler
	{
        public HttpStatusHandler()
		{
		}
		/// <summary>
		/// Returns true for every named status even with no subscriber; only unlisted codes raise
		/// Default and return false. A null args throws.
		/// </summary>
		public bool HandleHttpStatus(HttpStatusArgs args)
		{
			// Starts true so that every listed case reports handled; only the default branch
			// clears it.
			bool bHandled = true;
			// Subscribers run synchronously on the caller's thread before this method returns, and
			// an exception thrown by one of them propagates out instead of a result being
			// returned.
			switch (args.HttpErrorStatus)
			{
				// Redirect-range statuses: each case raises exactly one event, and no case falls
				// through to another.
				case HttpErrorStatus.MultipleChoices:
					MultipleChoices?.Invoke(this, args);
					break;
				case HttpErrorStatus.MovedPermanently:
					MovedPermanently?.Invoke(this, args);
					break;
				case HttpErrorStatus.Found:
					Found?.Invoke(this, args);
					break;
				case HttpErrorStatus.SeeOther:
					SeeOther?.Invoke(this, args);
					break;
				case HttpErrorStatus.NotModified:
					NotModified?.Invoke(this, args);
					break;
				case HttpErrorStatus.UseProxy:
					UseProxy?.Invoke(this, args);
					break;
				case HttpErrorStatus.TemporaryRedirect:
					TemporaryRedirect?.Invoke(this, args);
					break;
				case HttpErrorStatus.BadRequest:
					BadRequest?.Invoke(this, args);
					break;

				// Client-error statuses, routed the same way as the redirect cases above.
				case HttpErrorStatus.Unauthorized:
					Unauthorized?.Invoke(this, args);
					break;
				case HttpErrorStatus.PaymentRequired:
					PaymentRequired?.Invoke(this, args);
					break;
				case HttpErrorStatus.Forbidden:
					Forbidden?.Invoke(this, args);
					break;
				case HttpErrorStatus.NotFound:
					NotFound?.Invoke(this, args);
					break;
				case HttpErrorStatus.MethodNotAllowed:
					MethodNotAllowed?.Invoke(this, args);
					break;
				case HttpErrorStatus.NotAcceptable:
					NotAcceptable?.Invoke(this, args);
					break;
				case HttpErrorStatus.ProxyAuthenticationRequired:
					ProxyAuthenticationRequired?.Invoke(this, args);
					break;
				case HttpErrorStatus.RequestTimeout:
					RequestTimeout?.Invoke(this, args);
					break;
				case HttpErrorStatus.Gone:
					Gone?.Invoke(this, args);
					break;
				case HttpErrorStatus.LengthRequired:
					LengthRequired?.Invoke(this, args);
					break;
				case HttpErrorStatus.PreconditionFailed:
					PreconditionFailed?.Invoke(this, args);
					break;
				case HttpErrorStatus.RequestEntityTooLarge:
					RequestEntityTooLarge?.Invoke(this, args);
					break;
				case HttpErrorStatus.RequestUriTooLong:
					RequestUriTooLong?.Invoke(this, args);
					break;
				case HttpErrorStatus.UnsupportedMediaType:
					UnsupportedMediaType?.Invoke(this, args);
					break;
				case HttpErrorStatus.RequestedRangeNotSatisfiable:
					RequestedRangeNotSatisfiable?.Invoke(this, args);
					break;
				case HttpErrorStatus.ExpectationFailed:
					ExpectationFailed?.Invoke(this, args);
					break;

				// Server-error statuses, routed the same way as the other cases.
				case HttpErrorStatus.InternalServerError:
					InternalServerError?.Invoke(this, args);
					break;
				case HttpErrorStatus.NotImplemented:
					NotImplemented?.Invoke(this, args);
					break;
				case HttpErrorStatus.BadGateway:
					BadGateway?.Invoke(this, args);
					break;
				case HttpErrorStatus.ServiceUnavailable:
					ServiceUnavailable?.Invoke(this, args);
					break;
				case HttpErrorStatus.GatewayTimeout:
					GatewayTimeout?.Invoke(this, args);
					break;
				case HttpErrorStatus.HttpVersionNotSupported:
					HttpVersionNotSupported?.Invoke(this, args);
					break;
				// Reached for any code without a case here, including values with no named enum
				// member; Default is raised before the false result is set.
				default:
					Default?.Invoke(this, args);
					bHandled = false; // let client catch/handle
					break;
			}

			return bHandled;
		}

 		/// <summary>
 		/// Each event is a multicast delegate, so several subscribers to one status all run in
 		/// subscription order when it is raised.
 		/// </summary>
 		public event EventHandler<HttpStatusArgs> MultipleChoices;
		public event EventHandler<HttpStatusArgs> MovedPermanently;
		public event EventHandler<HttpStatusArgs> Found;
		public event EventHandler<HttpStatusArgs> SeeOther;
		public event EventHandler<HttpStatusArgs> NotModified;
		public event EventHandler<HttpStatusArgs> UseProxy;
		public event EventHandler<HttpStatusArgs> TemporaryRedirect;
		public event EventHandler<HttpStatusArgs> BadRequest;

		public event EventHandler<HttpStatusArgs> Unauthorized;
		public event EventHandler<HttpStatusArgs> PaymentRequired;
		public event EventHandler<HttpStatusArgs> Forbidden;
		public event EventHandler<HttpStatusArgs> NotFound;
		public event EventHandler<HttpStatusArgs> MethodNotAllowed;
		public event EventHandler<HttpStatusArgs> NotAcceptable;
		public event EventHandler<HttpStatusArgs> ProxyAuthenticationRequired;
		public event EventHandler<HttpStatusArgs> RequestTimeout;
		public event EventHandler<HttpStatusArgs> Gone;
		public event EventHandler<HttpStatusArgs> LengthRequired;
		public event EventHandler<HttpStatusArgs> PreconditionFailed;
		public event EventHandler<HttpStatusArgs> RequestEntityTooLarge;
		public event EventHandler<HttpStatusArgs> RequestUriTooLong;
		public event EventHandler<HttpStatusArgs> UnsupportedMediaType;
		public event EventHandler<HttpStatusArgs> RequestedRangeNotSatisfiable;
		public event EventHandler<HttpStatusArgs> ExpectationFailed;

		public event EventHandler<HttpStatusArgs> InternalServerError;
		public event EventHandler<HttpStatusArgs> NotImplemented;
		public event EventHandler<HttpStatusArgs> BadGateway;
		public event EventHandler<HttpStatusArgs> ServiceUnavailable;
		public event EventHandler<HttpStatusArgs> GatewayTimeout;
		public event EventHandler<HttpStatusArgs> HttpVersionNotSupported;
		/// <summary>
		/// Receives every status not listed above, so subscribing here is the way to observe
		/// unexpected codes without waiting for the false result.
		/// </summary>
		public event EventHandler<HttpStatusArgs> Default;
	}
}
