// The notices pages show ({ elem: selector of the element, type: success|error|..., text }).
var notifier = {
	spawn: function (options) {
		var elem = document.querySelector(options.elem || 'div.tiptext');
		if (!elem) return;
		elem.className = 'tiptext ' + (options.type || '');
		elem.textContent = options.text;
		elem.style.display = '';
	}
};
