// Stands in for the receipt engine script ExternalLibraries/ReceiptEngine/bundle.js (outside code, not in the tree) that
// the Lithuanian module runs in ClearScript's V8 (TrustedFiscalModuleLithuania._CallReceiptEngine): only the two members
// called, receiptBridge.ping() and receiptBridge.generateSync(json, options). generateSync takes the stored document
// (StoredDocumentFull as camel-cased JSON: document, fiscalResponse, fiscalClient) and the options (createEcj,
// createTextReceipt, ...) and returns the ReceiptResult JSON (Model/ReceiptEngine) with the one member the module reads:
// the receipt's text (for the electronic journal), made from the document's positions and payments and the fiscal data
// of its response.
var receiptBridge = (function () {
    var width = 40;

    function money(value) {
        return (Number(value) || 0).toFixed(2);
    }

    // left text and right text on one line of the receipt's width
    function line(left, right) {
        left = String(left == null ? "" : left);
        right = String(right == null ? "" : right);
        var gap = width - left.length - right.length;
        return gap > 0 ? left + new Array(gap + 1).join(" ") + right : left + " " + right;
    }

    // a printing field's key as a label: "Saugos_modulio_ID" -> "Saugos modulio ID"
    function label(key) {
        var text = key.replace(/_/g, " ");
        return text.charAt(0).toUpperCase() + text.slice(1);
    }

    function receiptLines(stored) {
        var document = stored.document;
        var response = stored.fiscalResponse || {};
        var client = stored.fiscalClient || {};
        var address = client.companyAddress || {};
        var fields = response.printingFields || {};
        var rule = new Array(width + 1).join("-");
        var lines = [];

        lines.push(client.companyName || "");
        if (address.street || address.city) {
            lines.push([[address.street, address.streetNumber].join(" ").trim(), [address.postalCode, address.city].join(" ").trim()].join(", "));
        }
        if (client.companyBusinessIdenticationNumber) {
            lines.push("Įmonės kodas: " + client.companyBusinessIdenticationNumber);
        }
        if (client.companyVatNumber) {
            lines.push("PVM mokėtojo kodas: " + client.companyVatNumber);
        }
        lines.push(rule);

        // the notes of the printing fields (copy, offline, return, report titles) stand above the positions
        Object.keys(fields).filter(function (key) { return /^np_/i.test(key); }).forEach(function (key) {
            lines.push(fields[key]);
        });

        var total = null;
        (document.positions || []).forEach(function (position) {
            if (position.type === "Item") {
                lines.push(position.itemCaption || position.itemId || "");
                lines.push(line("  " + position.quantity + " x " + money(position.grossValue / (position.quantity || 1)), money(position.grossValue) + " " + (position.vatPercent != null ? position.vatPercent + "%" : "")));
            } else if (position.type === "Booking") {
                lines.push(line(position.caption || position.businessTransactionType, money(position.grossValue)));
            } else if (position.type === "Total") {
                total = position;
            }
        });
        var sum = (document.positions || []).filter(function (p) { return p.type === "Item" || p.type === "Booking"; })
            .reduce(function (s, p) { return s + (Number(p.grossValue) || 0); }, 0);
        lines.push(rule);
        lines.push(line("IŠ VISO", money(total ? total.value : sum)));
        (document.payments || []).forEach(function (payment) {
            lines.push(line(payment.caption || "Mokėjimas", money(payment.amount) + " " + (payment.currencyIsoCode || "")));
        });

        (response.taxPositions || []).forEach(function (tax) {
            lines.push(line("PVM " + tax.vatPercent1 + "%", money(tax.vatAmount) + " / " + money(tax.grossAmount)));
        });
        lines.push(rule);

        Object.keys(fields).filter(function (key) { return !/^np_/i.test(key) && fields[key]; }).forEach(function (key) {
            lines.push(label(key) + ": " + fields[key]);
        });
        if (response.fiscalDocumentNumber) {
            lines.push("Dokumento Nr.: " + response.fiscalDocumentNumber);
        }
        lines.push((document.documentId || "") + " " + (document.bookDate || ""));
        if (document.user && (document.user.caption || document.user.id)) {
            lines.push("Kasininkas: " + (document.user.caption || document.user.id));
        }
        if (response.qrCode) {
            lines.push(response.qrCode);
        }
        return lines;
    }

    return {
        ping: function () {
            return "receipt engine stand-in ready";
        },

        generateSync: function (json, options) {
            var stored = JSON.parse(json);
            var settings = typeof options === "string" ? JSON.parse(options || "{}") : (options || {});
            var result = { text: null };

            if (stored && stored.document && (settings.createTextReceipt || settings.createEcj)) {
                result.text = receiptLines(stored).join("\n") + "\n";
            }

            return JSON.stringify(result);
        }
    };
})();
