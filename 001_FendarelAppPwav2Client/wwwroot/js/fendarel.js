// Browser-side functions that the C# invokes by name (JS interop).
// Each is a global on window, called through IJSRuntime.InvokeAsync/InvokeVoidAsync; `open` is the browser's window.open.
(function () {
    'use strict';

    // #region Storage on the device (localStorage): every value is kept as a string, a missing key reads as null
    function save(key, value) {
        if (value === null || value === undefined) {
            localStorage.removeItem(key);
        } else {
            localStorage.setItem(key, String(value));
        }
    }
    function read(key) {
        return localStorage.getItem(key);
    }

    window.SavePublishedDocument = save;
    window.GetPublishedDocument = read;
    window.RemovePublishedDocument = function (key) { localStorage.removeItem(key); };
    window.SaveGuideInformation = save;
    window.SaveLastUsedUserMenu = save;
    window.GetLastUsedUserMenu = read;
    window.SavePublishedUserLanguage = save;
    window.GetPublishedUserLanguage = read;
    window.SaveGuestBooking = function (booking) { save('GuestBooking', booking); };
    window.GetGuestBooking = function () { return read('GuestBooking'); };
    window.ClearLocalCache = function () { localStorage.clear(); };
    // #endregion

    // #region The host page's .NET reference: online status and uncaught errors
    var dotnet = null;
    function callDotnet(method, arg) {
        if (dotnet) {
            // A page without the method (FendarelEvent has no NotifyConsoleErrorsAsync) or a disposed reference
            // must not raise a new uncaught error here.
            dotnet.invokeMethodAsync(method, arg).catch(function () { });
        }
    }
    window.SetFendarelDotnetInstance = function (dotnetRef) {
        if (!dotnet) {
            var status = function () { callDotnet('ChangeOnlineStatusAsync', navigator.onLine); };
            window.addEventListener('online', status);
            window.addEventListener('offline', status);
            window.addEventListener('error', function (e) {
                callDotnet('NotifyConsoleErrorsAsync', e.message + ' (' + e.filename + ':' + e.lineno + ')');
            });
            window.addEventListener('unhandledrejection', function (e) {
                callDotnet('NotifyConsoleErrorsAsync', String(e.reason && e.reason.stack || e.reason));
            });
        }
        dotnet = dotnetRef; // the latest host page wins
        return navigator.onLine;
    };
    // #endregion

    // #region The guest's browser, device and address
    window.DetectBrowser = function () { return navigator.userAgent; };

    // A random id made once for this browser and brand, kept on the device.
    window.GetClientFingerprint = function (brandId) {
        var key = 'ClientFingerprint_' + brandId;
        var id = read(key);
        if (!id) {
            id = Array.from(crypto.getRandomValues(new Uint8Array(16)), function (b) { return b.toString(16).padStart(2, '0'); }).join('');
            save(key, id);
        }
        return id;
    };

    // The back end on the app's own origin answers GET api/ClientAddress with {ip, city, region, country, country_name};
    // the C# reads the return as IPInfoDto (System.Text.Json, camelCase).
    window.GetClientAddress = async function () {
        try {
            var response = await fetch('api/ClientAddress', { cache: 'no-store' });
            if (!response.ok) {
                return null;
            }
            var a = await response.json();
            return { ip: a.ip, city: a.city, region: a.region, country: a.country, countryName: a.country_name };
        } catch (e) {
            return null;
        }
    };

    // "lat::lon", or null when refused, unavailable or not answered within 10 seconds (the browser's own timeout
    // does not count the time the permission prompt stays open).
    window.getCoords = function () {
        return new Promise(function (resolve) {
            if (!navigator.geolocation) {
                return resolve(null);
            }
            var timer = setTimeout(function () { resolve(null); }, 10000);
            navigator.geolocation.getCurrentPosition(
                function (p) { clearTimeout(timer); resolve(p.coords.latitude + '::' + p.coords.longitude); },
                function () { clearTimeout(timer); resolve(null); },
                { timeout: 10000, maximumAge: 600000 });
        });
    };
    // #endregion

    // #region The guide's own manifest and icons in the page head
    function headLink(selector, rel, sizes) {
        var link = document.head.querySelector(selector);
        if (!link) {
            link = document.createElement('link');
            link.rel = rel;
            if (sizes) {
                link.setAttribute('sizes', sizes);
            }
            document.head.appendChild(link);
        }
        return link;
    }

    // manifestJson: the Web App Manifest text of api/Public/SiteManifest. id: the guide's id, "" or absent
    // (Event and FendarelClub pass the manifest alone); the manifest text carries all the browser needs.
    window.RegisterManifest = function (manifestJson, id) {
        var manifest = JSON.parse(manifestJson);
        // A Blob URL has no path of its own: relative URLs in the manifest are made absolute on the app's address.
        var absolute = function (url) { return new URL(url, document.baseURI).href; };
        ['start_url', 'scope', 'id'].forEach(function (k) {
            if (manifest[k]) {
                manifest[k] = absolute(manifest[k]);
            }
        });
        (manifest.icons || []).forEach(function (icon) { icon.src = absolute(icon.src); });
        var link = headLink('link[rel="manifest"]', 'manifest');
        if (link.href.startsWith('blob:')) {
            URL.revokeObjectURL(link.href);
        }
        link.href = URL.createObjectURL(new Blob([JSON.stringify(manifest)], { type: 'application/manifest+json' }));
    };

    // logos: AppleLogos or Icons as serialised by Blazor ({ brandingLogo57x57: url, ... }); the size is read from the
    // member's name. Four callers give the default as a bare file name ("apple-icon-57x57.png"): those are in images/.
    function updateIcons(rel, logos) {
        Object.keys(logos || {}).forEach(function (name) {
            var size = /(\d+x\d+)$/i.exec(name);
            var url = logos[name];
            if (size && url) {
                headLink('link[rel="' + rel + '"][sizes="' + size[1] + '"]', rel, size[1]).href = url.indexOf('/') < 0 ? 'images/' + url : url;
            }
        });
    }
    window.UpdateAppleLogos = function (appleLogos) { updateIcons('apple-touch-icon', appleLogos); };
    window.UpdateLogos = function (icons) { updateIcons('icon', icons); };
    // #endregion

    // #region Page helpers
    window.PlayAudio = function (id) {
        var audio = document.getElementById(id);
        if (audio) {
            // The browser may refuse to play before the guest has touched the page: that is not an error here.
            var playing = audio.play();
            if (playing) {
                playing.catch(function () { });
            }
        }
        return null;
    };

    window.ScrollToBottom = function (id) {
        var element = document.getElementById(id);
        if (element) {
            element.scrollTop = element.scrollHeight;
        }
        return null;
    };

    window.scrollToElement = function (element) {
        if (element) {
            element.scrollIntoView({ behavior: 'smooth', block: 'start' });
        }
    };

    // No map renderer can be had here (no map library, no tile server on the app's own origin): this draws a plain
    // stand-in, the place's name and coordinates with a geo: link that opens them in the device's maps app.
    // mapId is always null from the callers: ClubPlaces renders <div id="map"> (or "map-mobile"); StayPlaces renders
    // <div class="map-full"><div class="card-top"> only after the call, so the element is waited for a few seconds.
    window.initializeMaps = function (lat, lon, name, mapId, tries) {
        var host = document.getElementById(mapId || 'map') || document.getElementById('map-mobile') || document.querySelector('.map-full .card-top');
        if (!host) {
            tries = tries || 0;
            if (tries < 50) {
                setTimeout(function () { window.initializeMaps(lat, lon, name, mapId, tries + 1); }, 100);
            }
            return;
        }
        var map = host.querySelector('.fendarel-map');
        if (!map) {
            map = document.createElement('div');
            map.className = 'fendarel-map';
            map.style.cssText = 'position:relative;z-index:1;padding:16px;text-align:center;background:#f2f2f2;color:#333;border-radius:8px;';
            host.appendChild(map);
        }
        var title = document.createElement('div');
        title.style.fontWeight = 'bold';
        title.textContent = name || '';
        var coords = document.createElement('div');
        coords.textContent = lat + ', ' + lon;
        var link = document.createElement('a');
        link.href = 'geo:' + lat + ',' + lon;
        link.textContent = 'Open in maps';
        map.replaceChildren(title, coords, link);
    };
    // #endregion

    // #region New version of the app (UpdateAvailableDetector)
    // Calls dotnetRef.OnUpdateAvailable() once a new service worker is installed and waiting, also if one already waits.
    window.RegisterUpdateAvailable = function (dotnetRef) {
        if (!('serviceWorker' in navigator)) {
            return;
        }
        navigator.serviceWorker.ready.then(function (registration) {
            var notify = function () {
                if (registration.waiting && navigator.serviceWorker.controller) {
                    dotnetRef.invokeMethodAsync('OnUpdateAvailable').catch(function () { });
                }
            };
            notify();
            registration.addEventListener('updatefound', function () {
                var worker = registration.installing;
                worker.addEventListener('statechange', function () {
                    if (worker.state === 'installed') {
                        notify();
                    }
                });
            });
        });
    };

    // Tells the waiting worker to take over, and reloads the page once it has.
    window.ApplyUpdate = async function () {
        var registration = 'serviceWorker' in navigator ? await navigator.serviceWorker.getRegistration() : null;
        if (!registration || !registration.waiting) {
            location.reload();
            return;
        }
        navigator.serviceWorker.addEventListener('controllerchange', function () { location.reload(); }, { once: true });
        registration.waiting.postMessage({ type: 'SKIP_WAITING' });
    };
    // #endregion
})();
