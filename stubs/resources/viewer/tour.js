// Stand-in for the krpano viewer file (a renderer that is not rebuilt here). embedpano reads the
// tour XML and shows a scene flat: its title, its image (the sphere, or the front cube face) and
// one button per hotspot; a hotspot that links a scene opens it.
function embedpano(options) {
  var target = document.getElementById(options.target);
  fetch(options.xml).then(function (response) { return response.text(); }).then(function (text) {
    var tour = new DOMParser().parseFromString(text, "application/xml").documentElement;
    function show(name) {
      var scene = tour.querySelector('scene[name="' + name + '"]') || tour.querySelector("scene");
      if (!scene) return;
      target.innerHTML = "";
      var title = document.createElement("h1");
      title.textContent = scene.getAttribute("title");
      target.appendChild(title);
      var image = scene.querySelector("image sphere, image cube");
      if (image) {
        var picture = document.createElement("img");
        picture.src = image.getAttribute("url").replace("%s", "f");
        picture.style.maxWidth = "100%";
        target.appendChild(picture);
      }
      scene.querySelectorAll("hotspot").forEach(function (hotspot) {
        var button = document.createElement("button");
        button.textContent = hotspot.getAttribute("tooltip") || hotspot.getAttribute("name");
        var linked = hotspot.getAttribute("linkedscene");
        if (linked) button.onclick = function () { show(linked); };
        target.appendChild(button);
      });
    }
    var start = /loadscene\(([^,)]+)/.exec(tour.getAttribute("onstart") || "");
    show(start ? start[1] : "");
  });
}
