// The dashboard extension for a fitted model: TableauAddin fills in the model's name, its target and its feature
// columns, and the page lists the rows of the dashboard's first worksheet that the model would score.
var modelName = "%MODELNAME%";
var target = "%TARGET%";
var columns = ["%COLUMNS%"];
var token = "%RASON_TOKEN%";
var domain = "%RASON_DOMAIN%";

tableau.extensions.initializeAsync().then(function () {
  var sheet = tableau.extensions.dashboardContent.dashboard.worksheets[0];
  return sheet.getSummaryDataAsync().then(function (data) {
    var index = data.columns.map(function (c) { return columns.indexOf(c.fieldName); });
    var rows = data.data.map(function (row) { return index.filter(function (i) { return i >= 0; }).map(function (i) { return row[i].value; }); });
    document.getElementById("result").textContent = modelName + " (" + domain + "): " + target + " from " + columns.join(", ") +
      "\n" + rows.map(function (r) { return r.join("\t"); }).join("\n");
  });
}).catch(function (e) { document.getElementById("result").textContent = String(e); });
