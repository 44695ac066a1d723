// Stand-in for Umbraco 4's client tree (umbraco_client/Tree): a small jQuery plugin. It posts the tree's settings
// to the service url, draws the nodes of the JSON answer, loads a node's children from its source url, and
// triggers nodeClicked with the node on the tree element.
(function ($) {
    $.fn.UmbracoTree = function (serviceUrl, settings) {
        var tree = this;
        var expand = function (item, node) {
            if (item.children('ul').length) {
                item.children('ul').show();
            } else if (node.source) {
                $.getJSON(node.source, function (nodes) { draw($('<ul/>').appendTo(item), nodes); });
            }
        };
        var draw = function (list, nodes) {
            $.each(nodes, function (i, node) {
                var item = $('<li/>').attr('nodeId', node.id).appendTo(list);
                $('<span class="toggle"/>').text(node.source ? '+ ' : '  ').appendTo(item).click(function () {
                    item.children('ul').is(':visible') ? item.children('ul').hide() : expand(item, node);
                });
                $('<a href="#"/>').text(node.text).appendTo(item).click(function () {
                    tree.find('a').css('font-weight', '');
                    $(this).css('font-weight', 'bold');
                    expand(item, node);
                    tree.trigger('nodeClicked', [node]);
                    return false;
                });
            });
        };
        $.ajax({
            type: 'POST',
            url: serviceUrl,
            contentType: 'application/json; charset=utf-8',
            dataType: 'json',
            data: JSON.stringify(settings),
            success: function (result) {
                var nodes = $.parseJSON(result.d.json);
                draw($('<ul/>').appendTo(tree), nodes);
                expand(tree.find('li:first'), nodes[0]);
            }
        });
        return this;
    };
})(jQuery);
