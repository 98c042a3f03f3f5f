// Stand-in for the identity SDK's callback handler: the base a game component derives from to hear
// the SDK's answers; LEGOSDKFacade (the stand-in) calls the ...Implementation members.
using System;
using UnityEngine;

public class LEGOIDCallbackHandler : MonoBehaviour
{
	// Name of the method the SDK would message on this object; handed to SetUpCallbackParameters.
	public string methodName = "LEGOIDCallback";

	public virtual void Init() { }

	public void LEGOIDLoginFailed(string error)
	{
		LEGOIDLoginFailedImplementation(error);
	}

	public virtual void LEGOIDLogInUpdateImplementation(string json) { }
	public virtual void LEGOIDLoginFailedImplementation(string error) { }
	public virtual void LEGOIDLogInDismissedImplementation() { }
	public virtual void LEGOIDRegisterCompleteImplementation() { }
	public virtual void LEGOIDRegisterFailedImplementation(string message) { }
	public virtual void LEGOIDRegisterDismissedImplementation() { }
	public virtual void LEGOIDSetupEndpointCompleteImplementation() { }
	public virtual void LEGOIDSetupEndpointFailedImplementation(string error) { }
	public virtual void LEGOIDSetupEndpointCanceledImplementation(string status) { }
	public virtual void LEGOIDLoggedOutImplementation(string json) { }
	public virtual void LEGOIDLogOutFailedImplementation(string error) { }
	public virtual void LEGOIDLogOutCanceledImplementation(string status) { }
	public virtual void LEGOIDCurrentUserImplementation(string currentUser) { }
	public virtual void LEGOIDCurrentUserFailedImplementation(string error) { }
	public virtual void LEGOIDCurrentUserCanceledImplementation(string status) { }
	public virtual void LEGOIDGetRequestUpdateImplementation(string data) { }
	public virtual void LEGOIDGetRequestFailedImplementation(string error) { }
	public virtual void LEGOIDGetProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDGetRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDPostRequestUpdateImplementation(Byte[] data) { }
	public virtual void LEGOIDPostRequestFailedImplementation(string error) { }
	public virtual void LEGOIDPostProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDPostRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDPostFileRequestUpdateImplementation(Byte[] data) { }
	public virtual void LEGOIDPostFileRequestFailedImplementation(string error) { }
	public virtual void LEGOIDPostFileProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDPostFileRequestCanceledImplementation(string status) { }
	public virtual void LEGOIDGenericPostRequestUpdateImplementation(Byte[] data) { }
	public virtual void LEGOIDGenericPostProgressUpdateImplementation(string progress) { }
	public virtual void LEGOIDGenericPostRequestFailedImplementation(string data) { }
	public virtual void LEGOIDGenericPostRequestCanceledImplementation(string data) { }
	public virtual void LEGOIDGenericViewLoadStartedImplementation() { }
	public virtual void LEGOIDGenericViewLoadCompleteImplementation() { }
	public virtual void LEGOIDGenericViewErrorImplementation(string message) { }
	public virtual void LEGOIDGenericViewClosedImplementation() { }
	public virtual void LEGOIDGetTextsUpdateImplementation(string keyValueJson) { }
	public virtual void LEGOIDGetTextsFailedImplementation(string errorMessage) { }
	public virtual void LEGOIDSessionIDUpdateImplementation(string ssid) { }
	public virtual void LEGOIDNoSessionIDImplementation() { }
	public virtual void LEGOIDCookiesUpdateImplementation(string cookies) { }
	public virtual void LEGOIDNoCookiesImplementation() { }
	public virtual void LEGOIDCancelAllRequestsImplementation(string status) { }
	public virtual void LEGOSDKLegalPrivacyPolicyFailedImplementation() { }
	public virtual void LEGOSDKLegalPrivacyPolicyDismissedImplementation() { }
	public virtual void LEGOSDKLegalCookiePolicyFailedImplementation() { }
	public virtual void LEGOSDKLegalCookiePolicyDismissedImplementation() { }
	public virtual void LEGOSDKLegalTermsOfUseFailedImplementation() { }
	public virtual void LEGOSDKLegalTermsOfUseDismissedImplementation() { }
	public virtual void LEGOSDKLegalParentalGateCompletedImplementation(string completed) { }
	public virtual void LEGOSDKLegalParentalGateFailedImplementation() { }
}
