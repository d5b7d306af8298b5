// The site's shared functions that pages, popups and the main page (Default.aspx) call.
// The main page keeps the current section and the content frame; pages inside the frame reach
// them through parent, popups through opener.

var modules = {};

// Runs a function once the document is loaded (the pages' startup scripts wrap their calls in it).
if (!window.$) {
	window.$ = function (f) {
		if (typeof f != 'function') return null;
		if (document.readyState == 'loading') document.addEventListener('DOMContentLoaded', f);
		else f();
	};
	$.fn = {};
}

// A setting's client validation: focuses its input when the setting asks.
function $vc(settings, focus) {
	var input = document.getElementById(settings.vcID);
	if (focus && input) input.focus();
}

function MainWindow() {
	var w = window;
	while (w.parent && w.parent != w && !w.MainFrame) w = w.parent;
	return w;
}

// Shows the url in the main page's content frame.
function UpdateFrame(url) {
	var main = MainWindow();
	var frame = main.document.getElementById('MainFrame');
	if (frame) frame.src = url;
	else main.location.href = url;
}

// Opens a section of the main page; 'reload' opens the current section again, keeping its page.
function UpdateSection(section) {
	var main = MainWindow();
	var frame = main.document.getElementById('MainFrame');
	var url = (main.VR || '/') + 'Default.aspx?section=' + encodeURIComponent(section == 'reload' ? main.currentSection : section);
	if (section == 'reload' && frame) url += '&page=' + encodeURIComponent(frame.contentWindow.location.pathname + frame.contentWindow.location.search);
	main.location.href = url;
}

// Shows a count beside a section's name in the main page.
function UpdateSidebarCounts(section, count) {
	var item = MainWindow().document.getElementById('SectionCount_' + section);
	if (item) item.innerHTML = count > 0 ? count : '';
}

function OpenNewMessage(url, width, height, name) {
	return window.open(url, name || '_blank', 'width=' + (width || 800) + ',height=' + (height || 600) + ',resizable=yes,scrollbars=yes');
}

// One window per name: a second open of the same item comes back to its window.
function OpenUniqueNewMessage(url, width, height, name) {
	return OpenNewMessage(url, width, height, 'item' + name);
}

function OpenNewWindow(url, width, height) {
	return OpenNewMessage(url, width, height);
}

function BringUpAbout(url) {
	return OpenNewMessage(url, 500, 400, 'about');
}

function BringUpHelp(url) {
	return OpenNewMessage(url, 800, 600, 'help');
}

// Opens a popup; the callback runs in this window when the popup closes through ClosePopup,
// with what the popup handed back through ReturnData.
function SpawnHyperWindow(url, width, height, callback) {
	window.HyperWindowClosed = callback;
	return OpenNewMessage(url, width, height);
}

function ReturnData(data) {
	window.HyperWindowData = data;
}

function ClosePopup() {
	if (window.opener && !window.opener.closed && window.opener.HyperWindowClosed)
		window.opener.HyperWindowClosed(window.HyperWindowData);
	window.close();
}

// Opens a domain's page in a popup (the system admin's domain menus).
function DoPopup(domain, page) {
	return OpenNewMessage((MainWindow().VR || '/') + page + (page.indexOf('?') < 0 ? '?' : '&') + 'popup=true&domain=' + encodeURIComponent(domain), 800, 600);
}

function ExpandWindow() {
	OpenNewMessage(location.href + (location.search ? '&' : '?') + 'popup=true', 800, 600);
}

function DoExport(url) {
	location.href = url;
}

function UpdateGrid() {
	location.reload();
}

// A popup's save refreshes the list of the window that opened it.
function UpdateParentWindows() {
	if (window.opener && !window.opener.closed && window.opener.UpdateGrid)
		window.opener.UpdateGrid();
}

function ShowAlertWindow(text) {
	alert(text);
}

function ShowConfirmWindow(text, kind, name, callback) {
	if (confirm(text) && callback) callback();
}

// The window of a domain the system administrator impersonates (its domain admin is signed in
// beside him): the main page, whose ?Impersonating= keeps that window's section apart.
function OpenImpersonationWindow() {
	window.open((MainWindow().VR || '/') + 'Default.aspx?Impersonating=true', 'impersonation');
}

// No domain to impersonate: the impersonation window, if one is open, closes.
function CloseImpersonationWindow() {
	var w = window.open('', 'impersonation');
	if (w) w.close();
}

// The archive search results' copy: the popup reads the checked messages kept under the search.
function OpenCopyArchiveMessagesPopup(searchGuid) {
	return SpawnHyperWindow('frmPopupCopyArchiveMessagesToMailbox.aspx?searchGuid=' + encodeURIComponent(searchGuid), 500, 300);
}

// The Add To Outlook popup that the calendar, contacts, global address list and tasks pages open:
// (list type, calendar name, its owner, display name); the tasks page passes (host, owner, display name).
function OpenPopup(type, calname, shareowner, name) {
	if (arguments.length == 3) return OpenPopup('tasks', '', calname, shareowner);
	return OpenNewMessage((MainWindow().VR || '/') + 'Main/frmPopupAddToOutlook.aspx?type=' + encodeURIComponent(type)
		+ '&calname=' + encodeURIComponent(calname || '') + '&shareowner=' + encodeURIComponent(shareowner || '')
		+ '&name=' + encodeURIComponent(name || ''), 500, 400);
}

// A popup that has handed its link to another program closes shortly after.
function ClosePopupOnDelay() {
	setTimeout(ClosePopup, 2000);
}

// $(selector): the set of the elements, on which the pages' startup scripts call the plug-ins of $.fn.
(function (ready) {
	window.$ = function (f) {
		if (typeof f != 'string') return ready(f);
		var set = Object.create(ready.fn);
		set.elements = document.querySelectorAll(f);
		return set;
	};
	$.fn = ready.fn;
})(window.$);

// The calendar's day view ($('.cal-wrapper').dailyCalendarItem(items), the day control's startup call): each event
// goes into the cell of its starting hour, an all-day event into the all-day row; a click opens the event.
$.fn.dailyCalendarItem = function (items) {
	items.Occurrences.forEach(function (o) {
		var cell = document.getElementById(o.IsAllDay ? items.AllDayCellID : items.CellIDPrefix + o.HourStart);
		if (!cell) return;
		var a = document.createElement('a');
		a.href = '#';
		a.className = o.CssClass;
		a.textContent = o.Text;
		a.style.backgroundColor = o.Color;
		a.style.color = o.TextColor;
		a.setAttribute('calurl', o.Url);
		a.onclick = function () { OpenNewMessage(o.Url, 800, 600); return false; };
		cell.appendChild(a);
	});
};

// Opens a popup window by name with the window features given (the invitation's availability check).
function GenericPopup(url, name, features) {
	return window.open(url, name, features);
}

// The popup's window as the user list popup (frmPopupUserList) uses it: element is the opener's field that the
// popup fills, which the opener keeps as HyperWindowElement.
function GetRadWindow() {
	return { element: (window.opener && window.opener.HyperWindowElement) || {} };
}

// The user list popup keeps the field's addresses, whose rows it ticks.
function LoadContents() {
	var contents = document.querySelector('input[id$="txtContents"]');
	if (contents) contents.value = GetRadWindow().element.value || '';
}

// $(selector).val(value): sets the value of the elements (the tree views' nodes put the picked item in a hidden field).
$.fn.val = function (value) {
	this.elements.forEach(function (e) { e.value = value; });
	return this;
};

// The tree view ($('#id').hyperTreeView(options), HyperTreeView's startup call): a click on a closed folder's node calls
// the page's options.ClientExpanded function with the node.
$.fn.hyperTreeView = function (options) {
	this.elements.forEach(function (tree) {
		tree.addEventListener('click', function (e) {
			var node = e.target.closest('li.htvCollapsed');
			if (node && window[options.ClientExpanded]) {
				e.preventDefault();
				window[options.ClientExpanded](node);
			}
		});
	});
};

// The file pickers' trees: an opened folder (or "..." for the folder above) goes in the page's hidden field, posted
// back by its refresh button.
function Expanded(node) {
	document.querySelector('input[id$="_hiddenField"]').value = node.id;
	__doPostBack(document.querySelector('[id$="_RefreshBtn"]').id, '');
}

// A cloud file picker hands the link of the picked file to the compose page that opened it, and closes.
function ReportFile(url, name) {
	if (window.opener && !window.opener.closed && window.opener.UpdateLinks)
		window.opener.UpdateLinks([url], [name]);
	ClosePopup();
}

// The compose page takes links (the link popups' files) into its message: each goes at the end of the editor's text.
function UpdateLinks(links, names) {
	var editor = document.querySelector('textarea.HtmlEditor');
	if (!editor) return;
	for (var i = 0; i < links.length; i++) {
		var a = document.createElement('a');
		a.href = links[i];
		a.textContent = names ? names[i] : links[i];
		editor.value += '<p>' + a.outerHTML + '</p>';
	}
}
