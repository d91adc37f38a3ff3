// The dashboard extension for an optimization or simulation model: TableauAddin fills in the RASON model and its
// settings, and the page puts the model on the modelling service, solves it there and shows the result.
var model = "%RASON_MODEL%";
var optimization = "%OPT%";
var managedModel = "%MANAGED_MODEL%";
var token = "%RASON_TOKEN%";
var domain = "%RASON_DOMAIN%";

function call(method, path, body) {
  return fetch(domain + path, { method: method, body: body,
    headers: { "Authorization": "Bearer " + token, "Content-Type": "application/json" } }).then(function (r) { return r.text(); });
}

function show(text) {
  document.getElementById("result").textContent = text;
}

tableau.extensions.initializeAsync().then(function () {
  var name = "/api/model/" + encodeURIComponent(model.modelName || "Dashboard");
  var put = managedModel ? Promise.resolve() : call("PUT", name, JSON.stringify(model));
  return put.then(function () { return call("GET", name + "/solve"); }).then(function wait() {
    return call("GET", name + "/status").then(function (status) {
      if (JSON.parse(status).status === "Complete") return call("GET", name + "/result");
      return new Promise(function (done) { setTimeout(done, 1000); }).then(wait);
    });
  }).then(function (result) { show((optimization ? "Optimization" : "Simulation") + " result:\n" + result); });
}).catch(function (e) { show(String(e)); });
