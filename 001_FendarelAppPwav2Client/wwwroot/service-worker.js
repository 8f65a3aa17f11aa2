// Service worker of the app: keeps the app's files so that a guide opened once opens offline.
// Network first for every same-origin GET (index.html, _framework/*, _content/*, js, images, media, GET api/...),
// the kept copy when the network fails, and the kept index.html for any page of the app opened offline.
// Other requests (the api/... POSTs, the hubs) pass untouched: the guide's data is kept in localStorage by the C#.
const CACHE = 'fendarel-app';

self.addEventListener('install', event => {
    event.waitUntil(caches.open(CACHE).then(cache => cache.add('index.html')));
});

self.addEventListener('activate', event => {
    // Takes the open page at once, so that the files it still loads are kept on the first visit.
    event.waitUntil(self.clients.claim());
});

self.addEventListener('message', event => {
    if (event.data.type === 'SKIP_WAITING') {
        // ApplyUpdate in js/fendarel.js: the guest asked for the new version.
        self.skipWaiting();
    } else if (event.data.type === 'CACHE_URLS') {
        // The files the page loaded before this worker took control (index.html sends them on the first visit).
        event.waitUntil(caches.open(CACHE).then(cache => Promise.all(event.data.urls.map(url => cache.add(url).catch(() => { })))));
    }
});

self.addEventListener('fetch', event => {
    const request = event.request;
    if (request.method !== 'GET' || new URL(request.url).origin !== self.location.origin) {
        return;
    }
    // Every page of the app is index.html (the server's fallback): it is kept once under that name.
    const key = request.mode === 'navigate' ? 'index.html' : request;
    event.respondWith(fetch(request)
        .then(response => {
            if (response.status === 200) {
                const copy = response.clone();
                event.waitUntil(caches.open(CACHE).then(cache => cache.put(key, copy)));
            }
            return response;
        })
        .catch(() => caches.match(key).then(kept => kept || Response.error())));
});
