/*
 * Polls the device position with Xamarin.Essentials and writes each meaningful change into the
 * current identification and the new test info. Start runs an initial request on the main thread
 * through BeginStart. Unless that fails on iOS, Start then launches a long-running loop that asks
 * for a position, compares it with the last reported one and waits 20 seconds. Stop cancels the
 * shared token source, and ResetGeolocation pushes a given value and clears the cached position.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;

using Ralsanex.Mvvm;

using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.GeoLocation;

using FipMobile.Services.GeoLocation;

namespace FipMobile
{
	class GeoLocationService
	{
		readonly IIdentificationRepository _identificationRepository;
		readonly TestsSubject _testsSubject;
		CancellationTokenSource _cancellationTokenSource;

		/// <summary>
		/// The last position reported. Null means none has been reported since start or reset.
		/// </summary>
		Location _location;

		const int GeolocatorRefreshTimeInMs = 20000;
		const int GeolocatorPositionChangePrecisionInMeter = 10;
		/// <summary>
		/// 10 m expressed in kilometres, because CalculateDistance below is called with kilometres.
		/// </summary>
		const double GeolocatorPositionChangePrecisionInKilometer = 0.01;

		public GeoLocationService(IIdentificationRepository identificationRepository, TestsSubject testsSubject)
		{
		    _identificationRepository = identificationRepository;
		    _testsSubject = testsSubject;
		}

		/// <summary>
		/// Set to true while the initial request in BeginStart is running and back to false
		/// afterwards. Stop returns early while it is true.
		/// </summary>
		bool isStartFinished = false;
		Task updateTask;

		/// <summary>
		/// The result is true when the two-second request completes without throwing, whatever
		/// location it returns. Any exception is logged and gives false.
		/// </summary>
		public Task<bool> BeginStart()
		{
			var tcs = new TaskCompletionSource<bool>();

			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(2));
					isStartFinished = true;

					await Geolocation.GetLocationAsync(request);
					tcs.SetResult(true);
				}
				catch(Exception e)
				{
					tcs.SetResult(false);
					Log.LogError(this, e.Message);
				}
				finally
				{
					isStartFinished = false;
				}
			});

			return tcs.Task;
		}

		/// <summary>
		/// A second call while a token source exists returns at once. On iOS the update loop starts
		/// only if the initial request succeeded, while other platforms start it anyway. An
		/// existing updateTask also stops a new one being created.
		/// </summary>
		public async void Start()
		{
		    if (_cancellationTokenSource != null)
		        return;

		    _cancellationTokenSource = new CancellationTokenSource();

			if (await BeginStart() || Device.RuntimePlatform != Device.iOS)
			{
				if(updateTask != null)
					return;

				updateTask = new Task(UpdateTask, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning);
				updateTask.Start();
			}
		}

		/// <summary>
		/// Has no effect when not started or while the initial request is running. Clearing the
		/// source and the task lets the next Start create both again.
		/// </summary>
		public void Stop()
		{
		    if (_cancellationTokenSource == null || isStartFinished)
		        return;
		    
		    _cancellationTokenSource.Cancel();
		    _cancellationTokenSource = null;
		    updateTask = null;
		}

	    /// <summary>
	    /// The token is captured once, so Stop clearing the field does not affect this loop. Each
	    /// poll has a 10-second timeout. For example, a move of 8 m (0.008 km) is not reported,
	    /// while 15 m (0.015 km) is. A null position is reported only when a position was known
	    /// before.
	    /// </summary>
	    async void UpdateTask()
	    {
	        var cancelToken = _cancellationTokenSource.Token;
	        var request = new GeolocationRequest(GeolocationAccuracy.Default, TimeSpan.FromSeconds(10));

	        Log.LogDebug(this, "UpdateTask started.");

	        try
	        {
	            while (!cancelToken.IsCancellationRequested)
	            {
	                try
	                {
	                    var location = await Geolocation.GetLocationAsync(request, cancelToken);

	                    if (location != null)
	                    {
	                        if (_location == null || Location.CalculateDistance(_location, location, DistanceUnits.Kilometers) > GeolocatorPositionChangePrecisionInKilometer)
	                        {
	                            _location = location;
	                            ChangeGeolocation(_location.ToGeoLocationModel());
	                        }
	                    }
	                    else if(_location != null)
	                    {
	                        _location = null;
	                        ChangeGeolocation(_location.ToGeoLocationModel());
	                    }
	                }
	                catch (FeatureNotSupportedException e)
	                {
	                    Log.LogError(this, e.Message);
	                }
	                catch (PermissionException e)
	                {
	                    Log.LogError(this, e.Message);
	                }
	                catch (FeatureNotEnabledException e)
	                {
	                    Log.LogError(this, e.Message);
	                }
	                catch (Exception e)
	                {
	                    Log.LogError(this, e.Message);
	                }

	                // WaitOne returns as soon as the token is cancelled, so Stop ends the loop
	                // without waiting the full 20 seconds.
	                cancelToken.WaitHandle.WaitOne(GeolocatorRefreshTimeInMs);
	            }
	        }
	        catch (Exception e)
	        {
	            Log.LogException(this, e);
	        }

	        Log.LogDebug(this, "UpdateTask stopped.");
	    }

	    /// <summary>
	    /// Commits the identification so the new position is saved, and also copies it into the
	    /// information for the next test.
	    /// </summary>
	    void ChangeGeolocation(GeoLocationModel geoLocation)
	    {
	        _identificationRepository.Identification.Geolocation = geoLocation;
	        _identificationRepository.Identification.CommitChanges();
	        _testsSubject.NewTestInfo.SetGeolocation(geoLocation);
	    }

	    //Called to reset the geolocation after identification vm is changed
	    public void ResetGeolocation(GeoLocationModel geoLocation)
	    {
	        ChangeGeolocation(geoLocation);

	        // With the cached position cleared, the next poll reports any position as a change.
	        // Clearing updateTask removes the check in Start that would otherwise block a new
	        // task.
	        _location = null;
	        updateTask = null;
	    }
	}
}
