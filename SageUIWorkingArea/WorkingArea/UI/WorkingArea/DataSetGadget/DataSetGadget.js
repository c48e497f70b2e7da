/* Scripts of the data-set gadget's pages (they run in the host's browser). The context menu that
   DataSetGadget.BuildListContextMenu writes: a right click shows it at the mouse, the item under
   the mouse is highlighted, a click on an item navigates to sage:<its url>, a click elsewhere hides
   it. Then, on list pages (with jQuery and tablesorter), the column sorters that BuildListView
   names, for the values as FormatValue writes them, and the sortable list. */
function ishowmenu(e) {
  e = e || window.event;
  var menu = document.getElementById('imenu');
  menu.style.left = (e.clientX + (document.documentElement.scrollLeft || document.body.scrollLeft)) + 'px';
  menu.style.top = (e.clientY + (document.documentElement.scrollTop || document.body.scrollTop)) + 'px';
  menu.style.visibility = 'visible';
  return false;
}

function ihidemenu() {
  document.getElementById('imenu').style.visibility = 'hidden';
}

function imenuitem(e) {
  e = e || window.event;
  var item = e.target || e.srcElement;
  return item.className == 'menuitems' ? item : null;
}

function ihighlight(e) {
  var item = imenuitem(e);
  if (item) {
    item.style.backgroundColor = 'Highlight';
    item.style.color = 'HighlightText';
  }
}

function ilowlight(e) {
  var item = imenuitem(e);
  if (item) {
    item.style.backgroundColor = '';
    item.style.color = '';
  }
}

function ijumpto(e) {
  var item = imenuitem(e);
  if (item) window.location.href = 'sage:' + item.getAttribute('url');
}

if (window.jQuery) {
  // Numbers in the comma-decimal culture: 1.250,50 sorts as 1250.5; a masked zero (blank) as 0.
  jQuery.tablesorter.addParser({
    id: 'my_currency',
    is: function () { return false; },
    format: function (s) {
      var n = parseFloat(s.replace(/\./g, '').replace(',', '.'));
      return isNaN(n) ? 0 : n;
    },
    type: 'numeric'
  });

  // Dates day first, as the culture writes them (18/12/2026, 18-12-2026 14:30), with any time after.
  jQuery.tablesorter.addParser({
    id: 'my_datetime',
    is: function () { return false; },
    format: function (s) {
      var d = s.match(/\d+/g);
      return d && d.length >= 3 ? new Date(d[2], d[1] - 1, d[0], d[3] || 0, d[4] || 0, d[5] || 0).getTime() : 0;
    },
    type: 'numeric'
  });

  jQuery(function () {
    jQuery('#DataTable').tablesorter(tablesorterOptions());
  });
}
